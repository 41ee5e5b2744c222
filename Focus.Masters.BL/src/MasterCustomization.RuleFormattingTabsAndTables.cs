/*
 * Reads rule, alert, extension-module, report, constraint, tab and table definitions from the
 * database for the partial MasterCustomization class and turns each result set into arrays of
 * DataStructs objects. Every method follows one pattern: it formats a SQL string, runs it through
 * the shared m_db object, maps each reader row to a struct or object, and returns the array. On
 * any exception it copies the message into the ref strErrorMsg and returns null. Its finally block
 * closes the command's connection if that connection is still open. GetRuleFormatting and
 * GetUniqueConstraints issue further queries for each row of a first query, and GetTabs calls
 * getLanguageDtls for each tab.
 */
namespace Focus.Masters.BL
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Microsoft.Practices.EnterpriseLibrary.Data;


    #endregion
    public partial class MasterCustomization
    {
        /// <summary>
        /// Builds the formatting entries of one rule condition, one per
        /// cCore_RuleConditionalFormating row. For lookup-type fields with a fixed value, it
        /// resolves the stored id into "id,display text". Returns an empty array when the condition
        /// has no rows, and null with strErrorMsg set on any failure, including a DBNull in a
        /// column passed to Convert.ToInt32, Convert.ToBoolean or Convert.ToByte.
        /// </summary>
        private Masters.DataStructs.RuleFormatting[] GetRuleFormatting(int iRuleConditionId, ref string strErrorMsg)
        {
            DataStructs.RuleFormatting ruleFormatting;
            List<DataStructs.RuleFormatting> lRuleFormatting = new List<DataStructs.RuleFormatting>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
		// The join to cCore_Fields masks iFieldId with 0x00FFFFFF, so only its low 24 bits are
		// matched. sFieldName falls back to the field caption, and the captions BookNo, Code and
		// Body Code all become CustomerAC. For the listed field ids, iDataTypeId is reported as
		// 12. The sTableName/sValueMember/sDisplayName columns test the raw
		// cCore_Fields.iDataTypeId: type 12 gives a vm view keyed on iMasterId with sName, and
		// type 14 gives the external table and members from cCore_MasterFields. Every other type
		// gives empty strings.
		string sQuery = string.Format(
			@"select cCore_RuleConditionalFormating.iRuleConditionId,cCore_RuleConditionalFormating.iFieldId,isnull(cCore_MasterFields.sFieldName, case when  cCore_Fields.sCaption in('BookNo','Code','Body Code') then 'CustomerAC' else cCore_Fields.sCaption end)sFieldName,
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
									Case when cCore_Fields.iDataTypeId = 12 then case when cCore_Fields.iFieldId in(3,12,176,177) then 'vmCore_Account' when cCore_Fields.iFieldId in (23,178) then 'vmCore_Product' when cCore_Fields.iFieldId =4 then 'vmCore_Warehouse' else  'vm'+sModule+'_'+sMasterName   end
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
					, iRuleConditionId.ToString()
				);

                // The reader stays open while the loop below runs a scalar query per row, so m_db
                // must allow a second command during an open reader.
                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        string sValue = string.Empty;
                        // A display lookup happens only when the row is type 12 or 14, iValueType
                        // is 1, and both sValue and sTableName are non-empty. For every other row
                        // sValue stays empty, and the raw column is used below.
                        if ((Convert.ToInt32(dr["iDataTypeId"]) == 12 || Convert.ToInt32(dr["iDataTypeId"]) == 14)
                            && Convert.ToInt32(dr["iValueType"]) == 1 && !string.IsNullOrEmpty(dr["sValue"].ToString())
                            && !string.IsNullOrEmpty(dr["sTableName"].ToString()))
                        {
                            // sQuery and dbCommand are reused here, so after the loop dbCommand
                            // refers to the last lookup command, not the outer query.
                            sQuery = string.Empty;
                            string sTableHint = string.Empty;
                            // Names starting with "vm" get no READUNCOMMITTED hint; every other
                            // table gets one. A table name shorter than two characters makes
                            // Substring throw, which ends the whole call with null.
                            if (dr["sTableName"].ToString().Substring(0, 2) != "vm")
                            {
                                sTableHint = " With (ReadUncommitted)";
                            }
                            // Placeholders {0}-{2} take the value member, display member and table
                            // name from the first query. {3} is the @Value parameter and {4} the
                            // optional hint. For example: Select isnull(sName,'') sName From
                            // vmCore_Account where iMasterId = @Value.
                            sQuery = string.Format(@"Select isnull({1},'') {1} From {2} {4} where {0} = {3}",
                               dr["sValueMember"].ToString(), dr["sDisplayName"].ToString(), dr["sTableName"].ToString(),
                               "@Value", sTableHint);
                            dbCommand = m_db.GetSqlStringCommand(sQuery);
                            // Only the text before the first comma is used as the key, so a stored
                            // "15,Old text" is looked up as "15".
                            m_db.AddInParameter(dbCommand, "@Value", DbType.String, dr["sValue"].ToString().Split(new char[] { ',' })[0]);
                            object oValue = m_db.ExecuteScalar(dbCommand);
                            // A missing row (null) and a NULL column (DBNull) both give an empty
                            // display text.
                            string sdisplayValue = (oValue == DBNull.Value || oValue == null) ? "" : Convert.ToString(oValue);
                            // The result always has the form "key,display". For example, a stored
                            // "15" with display "Cash" becomes "15,Cash", and a key with no
                            // matching row becomes "15,".
                            sValue = dr["sValue"].ToString().Split(new char[] { ',' })[0] + "," + sdisplayValue;
                        }

                        // Value takes the resolved "key,display" when a lookup ran; otherwise it
                        // takes the raw sValue, where a NULL column becomes "" through
                        // Convert.ToString. Font keeps the raw byte array, or null if the column
                        // is not a byte[].
                        ruleFormatting = new DataStructs.RuleFormatting
                        {
                            FieldId = Convert.ToInt32(dr["iFieldId"]),
                            FieldName = Convert.ToString(dr["sFieldName"]),
                            Hidden = Convert.ToBoolean(dr["bHidden"]),
                            Enabled = !Convert.ToBoolean(dr["bEnable"]),
                            Spellcheck = Convert.ToBoolean(dr["bSpelcheck"]),
                            ValueType = (Masters.DataStructs.CompareWith)Convert.ToInt32(dr["iValueType"]),
                            LinkID = Convert.ToInt32(dr["iLinkId"]),
                            Value = sValue == string.Empty ? Convert.ToString(dr["sValue"]) : sValue,
                            Caption = Convert.ToString(dr["sFormatCaption"]),
                            ToolTip = Convert.ToString(dr["sToolTip"]),
                            BannerText = Convert.ToString(dr["sBannerText"]),
                            RegularExpression = Convert.ToString(dr["sRegularExpression"]),
                            ErrorMessage = Convert.ToString(dr["sErrorMessage"]),
                            Mandatory = Convert.ToBoolean(dr["bMandatory"]),
                            CharacterCasing = (int)Convert.ToByte(dr["iCharacterCasing"]),
                            Alignment = (int)Convert.ToByte(dr["iTextAlign"]),
                            Font = dr["biFont"] as byte[],
                            BackColor = Convert.ToString(dr["sBackColor"]),
                            DataTypeId = Convert.ToInt32(dr["iDataTypeId"])
                        };

                        // For lookup types, an empty Value compared as CompareWith.Value is
                        // normalised to "0,", which keeps the same "key,display" shape as resolved
                        // values.
                        if (ruleFormatting.DataTypeId == 12 || ruleFormatting.DataTypeId == 14)
                        {
                            if (string.IsNullOrEmpty(ruleFormatting.Value) && ruleFormatting.ValueType == DataStructs.CompareWith.Value)
                            {
                                ruleFormatting.Value = "0,";
                            }
                        }

                        lRuleFormatting.Add(ruleFormatting);
                    }
                }
                // Rows come back in reader order; the query has no ORDER BY.
                return lRuleFormatting.ToArray();
            }
            catch (Exception ex)
            {
                // Callers must check for null; strErrorMsg holds only the exception message.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                // Closes the connection only if the command has one in the Open state; otherwise
                // nothing is done here.
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Loads the alert settings of one rule condition, one entry per cCore_RuleAlert row in
        /// reader order. Returns an empty array when none exist and null with strErrorMsg set on
        /// failure.
        /// </summary>
        private Masters.DataStructs.RuleAlertBody[] GetRuleAlertBody(int iRuleConditionId, ref string strErrorMsg)
        {
            DataStructs.RuleAlertBody ruleAlertBody;
            List<DataStructs.RuleAlertBody> lRuleAlertBody = new List<DataStructs.RuleAlertBody>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // iRuleAlertId and iRuleConditionId are selected but not copied into
                // RuleAlertBody.
                string sQuery = string.Format(@"Select cCore_RuleAlert.iRuleAlertId,cCore_RuleAlert.iRuleConditionId,cCore_RuleAlert.iType,
                                    cCore_RuleAlert.iTypeId,cCore_RuleAlert.iSMS,cCore_RuleAlert.iEmail,cCore_RuleAlert.iDashBoard,
                                    cCore_RuleAlert.iPopup,cCore_RuleAlert.iGtalk,cCore_RuleAlert.bSpecificMessage,
                                    cCore_RuleAlert.sMessage from cCore_RuleAlert With (ReadUncommitted) 
                                    where cCore_RuleAlert.iRuleConditionId={0}"
                    , iRuleConditionId.ToString()
                    );

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        // Type is read with Convert.ToByte, so an iType outside 0-255 throws and
                        // the call returns null. SpecificMessage is filled from sMessage whether
                        // or not bSpecificMessage is set; a NULL sMessage becomes "".
                        ruleAlertBody = new DataStructs.RuleAlertBody
                        {
                            Type = Convert.ToByte(dr["iType"]),
                            TypeId = Convert.ToInt32(dr["iTypeId"]),
                            SMS = Convert.ToInt32(dr["iSMS"]),
                            Email = Convert.ToInt32(dr["iEmail"]),
                            DashBoard = Convert.ToInt32(dr["iDashBoard"]),
                            Popup = Convert.ToInt32(dr["iPopup"]),
                            Gtalk = Convert.ToInt32(dr["iGtalk"]),
                            SpecificMessage = dr["sMessage"].ToString(),
                            SendSpecificMessage = Convert.ToBoolean(dr["bSpecificMessage"])
                        };

                        lRuleAlertBody.Add(ruleAlertBody);
                    }
                }
                return lRuleAlertBody.ToArray();
            }
            catch (Exception ex)
            {
                // Any conversion or database error is reported the same way: message in
                // strErrorMsg, null result.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Returns the external modules linked to either of two (link type, link id) pairs and
        /// whose iExModType matches objexmodtype. The second pair is typically the view counterpart
        /// of the first. objexmodtype defaults to 0 and is cast to byte for the query, and a NULL
        /// iExModType in the table counts as 0.
        /// </summary>
        private Masters.DataStructs.ExternalModules[] GetExternalModules(int iLinkTypeField,
            int iFieldId, int iLinkTypeViewField, int iFieldViewId, ref string strErrorMsg, DataStructs.ExModType objexmodtype = 0)
        {
            DataStructs.ExternalModules externalModules;
            List<DataStructs.ExternalModules> lExternalModules = new List<DataStructs.ExternalModules>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // The iExModType test is ANDed with the whole parenthesised OR, so it applies to
                // both pairs. Rows are ordered by iCallingOrder, and the array keeps that order. A
                // NULL iExecuteOnServer is read as 0, which gives false.
                string sQuery = string.Format(@"Select cCore_ExternalModule.iOnEvent, cCore_ExternalModule.sButton, cCore_ExternalModule.iModuleType,cCore_ExternalModule.sModuleName,
                                                            cCore_ExternalModule.sClassName,cCore_ExternalModule.sFunctionName, cCore_ExternalModule.iAvailableIn,  cCore_ExternalModule.iCallingOrder,isnull(cCore_ExternalModule.iExecuteOnServer,0)iExecuteOnServer
                                                            from cCore_ExternalModule With (ReadUncommitted)  where isnull(iExModType,0)={4} and
                                                            ((cCore_ExternalModule.iLinkType={0} and cCore_ExternalModule.iLinkTypeId={1}) or 
                                                            (cCore_ExternalModule.iLinkType={2} and cCore_ExternalModule.iLinkTypeId={3}))
                                                            order by cCore_ExternalModule.iCallingOrder"
                    , iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId, (byte)objexmodtype);

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        // ModuleType, AvailableIn and CallingOrder go through Convert.ToByte, so
                        // values above 255 make the call fail and return null.
                        externalModules = new DataStructs.ExternalModules
                        {
                            OnEvent = Convert.ToInt32(dr["iOnEvent"]),
                            ButtonCaption = dr["sButton"].ToString(),
                            ModuleType = Convert.ToByte(dr["iModuleType"]),
                            ModuleName = dr["sModuleName"].ToString(),
                            ClassName = dr["sClassName"].ToString(),
                            FunctionName = dr["sFunctionName"].ToString(),
                            AvailableIn = Convert.ToByte(dr["iAvailableIn"]),
                            CallingOrder = Convert.ToByte(dr["iCallingOrder"]),
                            ExecuteOnServer = Convert.ToBoolean(dr["iExecuteOnServer"])
                        };

                        lExternalModules.Add(externalModules);
                    }
                }
                return lExternalModules.ToArray();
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
        }

        /// <summary>
        /// Same as GetExternalModules but without the iExModType filter, so modules of every type
        /// linked to either pair are returned, ordered by iCallingOrder.
        /// </summary>
        private Masters.DataStructs.ExternalModules[] GetExternalModulesBaseOnType(int iLinkTypeField,
            int iFieldId, int iLinkTypeViewField, int iFieldViewId, ref string strErrorMsg)
        {
            DataStructs.ExternalModules externalModules;
            List<DataStructs.ExternalModules> lExternalModules = new List<DataStructs.ExternalModules>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // The WHERE clause has only the two OR-ed pairs, so the missing outer parentheses
                // do not change which rows match.
                string sQuery = string.Format(@"Select cCore_ExternalModule.iOnEvent, cCore_ExternalModule.sButton, cCore_ExternalModule.iModuleType,cCore_ExternalModule.sModuleName,
                                                            cCore_ExternalModule.sClassName,cCore_ExternalModule.sFunctionName, cCore_ExternalModule.iAvailableIn,  cCore_ExternalModule.iCallingOrder,isnull(cCore_ExternalModule.iExecuteOnServer,0)iExecuteOnServer
                                                            from cCore_ExternalModule  With (ReadUncommitted) where 
                                                            (cCore_ExternalModule.iLinkType={0} and cCore_ExternalModule.iLinkTypeId={1}) or 
                                                            (cCore_ExternalModule.iLinkType={2} and cCore_ExternalModule.iLinkTypeId={3})
                                                            order by cCore_ExternalModule.iCallingOrder"
                    , iLinkTypeField, iFieldId, iLinkTypeViewField, iFieldViewId);

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        externalModules = new DataStructs.ExternalModules
                        {
                            OnEvent = Convert.ToInt32(dr["iOnEvent"]),
                            ButtonCaption = dr["sButton"].ToString(),
                            ModuleType = Convert.ToByte(dr["iModuleType"]),
                            ModuleName = dr["sModuleName"].ToString(),
                            ClassName = dr["sClassName"].ToString(),
                            FunctionName = dr["sFunctionName"].ToString(),
                            AvailableIn = Convert.ToByte(dr["iAvailableIn"]),
                            CallingOrder = Convert.ToByte(dr["iCallingOrder"]),
                            ExecuteOnServer = Convert.ToBoolean(dr["iExecuteOnServer"])
                        };

                        lExternalModules.Add(externalModules);
                    }
                }
                return lExternalModules.ToArray();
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
        }

        /// <summary>
        /// Collects the ids of reports linked to a master type from a link table whose name carries
        /// the year id from FConvert.GetYearId(iCompanyId). Returns null with strErrorMsg set on
        /// failure; otherwise it always returns an object.
        /// </summary>
        private Masters.DataStructs.ReportsAttchedOnMaster GetReportsAttached(int iMasterTypeId, int iUser, int iCompanyId, ref string strErrorMsg)
        {
            DataStructs.ReportsAttchedOnMaster reportsAttchedOnMaster = new DataStructs.ReportsAttchedOnMaster();
            List<int> iReportIds = new List<int>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // For example, year id 3 and master type 10 query cCore_MasterReportsLink_3 where
                // iMasterTypeId=10.
                string sQuery = string.Format(@"select * from cCore_MasterReportsLink_{1}  With (ReadUncommitted)  where iMasterTypeId={0}"
                        , iMasterTypeId, Common.DataStructs.FConvert.GetYearId(iCompanyId));

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        iReportIds.Add(Convert.ToInt32(dr["iReportId"]));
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
            // Unlike the other methods, the result is built after the finally block, so the
            // connection is already closed at this point.
            reportsAttchedOnMaster.ReportsIds = iReportIds.ToArray();
            // UserId is set only when at least one report is linked; with none it keeps the
            // default of ReportsAttchedOnMaster.
            if (iReportIds.ToArray().Length != 0)
                reportsAttchedOnMaster.UserId = iUser;
            return reportsAttchedOnMaster;
        }

        /// <summary>
        /// Loads the unique constraints of a master type, then runs one further query per
        /// constraint to fill its ConstraintFields. With n constraints this makes n+1 round trips.
        /// Returns null with strErrorMsg set if any of them fails.
        /// </summary>
        private Masters.DataStructs.UniqueConstraints[] GetUniqueConstraints(int iMasterTypeId, ref string strErrorMsg)
        {
            DataStructs.UniqueConstraints uniqueConstraints;
            List<DataStructs.UniqueConstraints> lUniqueConstraints = new List<DataStructs.UniqueConstraints>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // iTabId and iTableType are selected without a table prefix, so they must be
                // unambiguous in cCore_UniqueConstraints.
                string sQuery = string.Format(
                   @"Select cCore_UniqueConstraints.iConstraintId, cCore_UniqueConstraints.sConstraintName,iTabId,iTableType  
                                                                from cCore_UniqueConstraints  With (ReadUncommitted) where cCore_UniqueConstraints.iMasterTypeId={0}"
                    , iMasterTypeId
                    );

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        uniqueConstraints = new DataStructs.UniqueConstraints
                        {
                            ConstraintId = Convert.ToInt32(dr["iConstraintId"]),
                            ConstraintName = dr["sConstraintName"].ToString(),
                            TabId = Convert.ToInt32(dr["iTabId"]),
                            TableType = Convert.ToByte(dr["iTableType"])
                        };

                        lUniqueConstraints.Add(uniqueConstraints);
                    }
                }

                // The first reader is already disposed here, so each field query runs on its own.
                // dbCommand is replaced on every pass, and the finally sees only the last one.
                for (int i = 0; i < lUniqueConstraints.Count; i++)
                {
                    // Inner joins drop constraint fields that have no cCore_MasterFields row or no
                    // cCore_MasterTables row, so a constraint can end up with fewer fields than it
                    // has cCore_ConstraintsFields rows.
                    sQuery = string.Format(
                                @"Select cCore_ConstraintsFields.iFieldId, cCore_MasterFields.sFieldName,cCore_MasterTables.sTableName 
                                                                    from cCore_ConstraintsFields  WITH (READUNCOMMITTED)  inner join cCore_MasterFields   WITH (READUNCOMMITTED) 
                                                                    on cCore_ConstraintsFields.iFieldId= cCore_MasterFields.iFieldId
                                                                    inner join cCore_MasterTables  WITH (READUNCOMMITTED)  on cCore_MasterTables.iTableId= cCore_MasterFields.iTableId
                                                                    where cCore_ConstraintsFields.iConstraintId={0}"
                        , lUniqueConstraints[i].ConstraintId
                    );

                    dbCommand = m_db.GetSqlStringCommand(sQuery);
                    List<DataStructs.ConstraintFields> lConstraintFields = new List<DataStructs.ConstraintFields>();
                    using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                    {
                        while (dr.Read())
                        {
                            DataStructs.ConstraintFields constraintFields = new DataStructs.ConstraintFields
                            {
                                FieldId = Convert.ToInt32(dr["iFieldId"]),
                                FieldName = dr["sFieldName"].ToString(),
                                TableName = dr["sTableName"].ToString()
                            };
                            lConstraintFields.Add(constraintFields);
                        }
                    }
                    // Assigning through the list indexer updates the stored element, so
                    // UniqueConstraints must be a reference type. A constraint with no matching
                    // fields gets an empty array, not null.
                    lUniqueConstraints[i].ConstraintFields = lConstraintFields.ToArray();
                }
                return lUniqueConstraints.ToArray();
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
        }

        /// <summary>
        /// Returns the tabs of a master type in iTabSequence order, each with its caption in
        /// iLanguageId, its alias in the language held by m_iAtlLang, and its language details from
        /// getLanguageDtls. Returns null with strErrorMsg set on failure.
        /// </summary>
        public Masters.DataStructs.Tabs[] GetTabs(int iMasterTypeId, int iLanguageId, int iCompanyId, ref string strErrorMsg)
        {
            DataStructs.Tabs tabs;
            List<DataStructs.Tabs> lTabs = new List<DataStructs.Tabs>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {

                // Both caption joins are inner joins on iLinkTypeId=4, so a tab without a caption
                // row in either language is left out. The derived LinkFieldTable takes
                // iLinkMasterId only for tabs of iTabType 2, and only from fields other than
                // iMasterId and iRowIndex. Every other tab gets 0 through isnull, and IsHidden and
                // bPropagateData also default to 0.
                string sQuery = string.Format(@"Select cCore_MasterTabs.iTabId,  cCore_MasterTabs.sTabName,
                                        ML.sCaption,AL.sCaption as Alias, cCore_MasterTabs.iTabType, isnull(iLinkMasterId,0)iLinkMasterId,isnull(IsHidden,0)IsHidden,isnull(bPropagateData,0)bPropagateData
                                        from cCore_MasterTabs  WITH (READUNCOMMITTED) 
                                        inner join cCore_MasterLanguage ML   WITH (READUNCOMMITTED) on ML.iLinkId =cCore_MasterTabs.iTabId and ML.iLinkTypeId=4 and ML.iLanguageId={1}
                                        inner join cCore_MasterLanguage AL   WITH (READUNCOMMITTED) on AL.iLinkId =cCore_MasterTabs.iTabId and AL.iLinkTypeId=4 and AL.iLanguageId={2}
                                        left join (Select cCore_MasterTabs.iTabId, iLinkMasterId from 
                                        cCore_MasterTabs  WITH (READUNCOMMITTED)  inner join 
                                        cCore_MasterTables   WITH (READUNCOMMITTED) on cCore_MasterTabs.iTabId= cCore_MasterTables.iTabId
                                        inner join cCore_MasterFields   WITH (READUNCOMMITTED) on cCore_MasterTables.iTableId= cCore_MasterFields.iTableId
                                        where iTabType=2 and cCore_MasterFields.sFieldName not in ('iMasterId', 'iRowIndex')) LinkFieldTable on cCore_MasterTabs.iTabId= LinkFieldTable.iTabId
                                        where cCore_MasterTabs.iMasterId={0} order by iTabSequence"
                    , iMasterTypeId.ToString(), iLanguageId.ToString(), m_iAtlLang);

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        // getLanguageDtls runs while this reader is still open and uses the same
                        // link type 4 as the caption joins. It receives strErrorMsg by ref, so it
                        // may write a message even though the tab is still added.
                        tabs = new DataStructs.Tabs
                        {
                            TabId = Convert.ToInt32(dr["iTabId"]),
                            TabName = dr["sTabName"].ToString(),
                            TabCaption = dr["sCaption"].ToString(),
                            TabType = Convert.ToInt32(dr["iTabType"]),
                            Alias = dr["Alias"].ToString(),
                            IsHidden = Convert.ToBoolean(dr["IsHidden"]),
                            IsPropagateData = Convert.ToBoolean(dr["bPropagateData"]),
                            LinkMasterId = Convert.ToInt32(dr["iLinkMasterId"]),
                            LanguageDtls = getLanguageDtls(4, Convert.ToInt32(dr["iTabId"]), iCompanyId, ref strErrorMsg)
                        };

                        lTabs.Add(tabs);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown from getLanguageDtls, discards the tabs
                // already read and returns null.
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCommand != null && dbCommand.Connection != null && dbCommand.Connection.State == ConnectionState.Open)
                    dbCommand.Connection.Close();
            }

            // The array is built after the finally block, in the order given by iTabSequence.
            return lTabs.ToArray();
        }

        /// <summary>
        /// Lists the tables that belong to one tab. Returns an empty array for a tab with none, and
        /// null with strErrorMsg set on failure.
        /// </summary>
        private Masters.DataStructs.Tables[] GetTables(int iTabid, ref string strErrorMsg)
        {
            DataStructs.Tables tables;
            List<DataStructs.Tables> lTables = new List<DataStructs.Tables>();
            System.Data.Common.DbCommand dbCommand = null;
            try
            {
                // ORDER BY bTableType puts rows with bit 0 (false) before rows with bit 1 (true).
                // The order within each group is left to the database.
                string sQuery = string.Format(
                   @"select cCore_MasterTables.iTableId, cCore_MasterTables.sTableName,
                                                    cCore_MasterTables.bTableType, cCore_MasterTables.bDefault, cCore_MasterTables.bMainTable
                                                    from cCore_MasterTables With (ReadUncommitted) 
                                                    where cCore_MasterTables.iTabId={0} order by bTableType"
                        , iTabid
                );

                dbCommand = m_db.GetSqlStringCommand(sQuery);
                using (IDataReader dr = m_db.ExecuteReader(dbCommand))
                {
                    while (dr.Read())
                    {
                        // bTableType, bDefault and bMainTable are read with Convert.ToBoolean, so
                        // a NULL in any of them makes the call return null.
                        tables = new DataStructs.Tables
                        {
                            TableId = Convert.ToInt32(dr["iTableId"]),
                            TableName = dr["sTableName"].ToString(),
                            TableType = Convert.ToBoolean(dr["bTableType"]),
                            IsDefault = Convert.ToBoolean(dr["bDefault"]),
                            MainTable = Convert.ToBoolean(dr["bMainTable"])
                        };

                        lTables.Add(tables);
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
            // Reached only when no exception occurred; the list holds one entry per row in query
            // order.
            return lTables.ToArray();
        }
    }
}
