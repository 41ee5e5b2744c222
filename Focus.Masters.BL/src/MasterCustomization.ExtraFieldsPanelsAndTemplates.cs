using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// Members of the master customisation that its pieces (018) and their callers use and no
    /// piece holds: saving a tab and an extra field, the master's info panels, the rebuild of a
    /// master's internal views, an alert template's message and the fields it is filled from, and
    /// the GST setup's log.
    /// </summary>
    public partial class MasterCustomization
    {
        /// <summary>
        /// Adds a tab to a master and the table behind it. An existing tab name gives
        /// "Tab already exist" (the message the callers test) and 0; otherwise the new tab id,
        /// also written back into iTabid.
        /// </summary>
        public int SaveTab(int iFieldMasterID, int iMasterId, string strCaption, string strName, ref int iTabid, int iTabType,
                           string strAlias, string strTabFieldName, string strTabFieldCaption, ref string strErrorMsg, int iCompanyId,
                           bool bTableType = false, bool bDefault = false)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strTabName = (strName ?? "").Length == 0 ? (strCaption ?? "").Trim().Replace(' ', '_') : strName;
            try
            {
                if (CheckTabExist(strTabName, iMasterId))
                {
                    strErrorMsg = "Tab already exist";
                    return 0;
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return 0;
            }
            int iNewTabId = CreateMasterTabNew(strCaption, strTabName, strAlias ?? "", (TabType)iTabType, iFieldMasterID,
                                               strTabFieldName, strTabFieldCaption, iMasterId, iCompanyId, ref strErrorMsg);
            if (iNewTabId == 0)
            {
                return 0;
            }
            iTabid = iNewTabId;

            int iTableId = 0;
            string strTableName = string.Empty;
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (!SaveMasterTableNew(iMasterId, iNewTabId, bTableType, bDefault, ref iTableId, ref strTableName, ref strErrorMsg))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
            return iNewTabId;
        }

        /// <summary>
        /// Saves an extra field of a master in one transaction: a field whose table is not known
        /// yet (TableId 0) first gets its tab's table, then the field, its increment parts,
        /// captions, rules and external modules are saved (SaveField). Returns 1 when saved (the
        /// saved ids are written back into objAddField), 0 with strErrorMsg set when not, as the
        /// callers test it.
        /// </summary>
        public int SaveExtraField(AddField objAddField, ref string strErrorMsg, int iCompanyId, bool SavefromIE = false)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            using (m_dbCon = m_db.CreateConnection())
            {
                try
                {
                    m_dbCon.Open();
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    if (objAddField.TableId == 0)
                    {
                        int iTableId = 0;
                        string strTableName = objAddField.TableName ?? string.Empty;
                        if (!SaveMasterTableNew(objAddField.MasterTypeId, objAddField.TabId, objAddField.TableType,
                                                objAddField.FieldsDetails.IsDefault, ref iTableId, ref strTableName, ref strErrorMsg))
                        {
                            m_Trans.Rollback();
                            return 0;
                        }
                        objAddField.TableId = iTableId;
                        objAddField.TableName = strTableName;
                    }
                    if (!SaveField(ref objAddField, ref strErrorMsg, iCompanyId, SavefromIE))
                    {
                        m_Trans.Rollback();
                        return 0;
                    }
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    strErrorMsg = ex.Message;
                    if (m_Trans != null && m_Trans.Connection != null) m_Trans.Rollback();
                    return 0;
                }
                finally
                {
                    if (m_dbCon.State != ConnectionState.Closed) m_dbCon.Close();
                }
            }
            return 1;
        }

        /// <summary>
        /// Rebuilds the internal views of a master type after one of its fields changed
        /// (pCore_CreateInternalViews), in the caller's transaction.
        /// </summary>
        private bool ExecutingCreateInternalViews(int iMasterTypeId, int iCompanyId, ref string strErrorMsg)
        {
            try
            {
                DbCommand dbCmd = m_db.GetSqlStringCommand("exec pCore_CreateInternalViews @iMasterTypeId");
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                if (m_Trans != null)
                    m_db.ExecuteNonQuery(dbCmd, m_Trans);
                else
                    m_db.ExecuteNonQuery(dbCmd);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The info panels of a master (cCore_MasterInfoPanels of type 0; forms' panels are type 1)
        /// with the place and height the user gave each attached one; attached panels first, in
        /// their sequence. Null with strErrorMsg set when the read fails.
        /// </summary>
        public InfoPanel[] GetInfoPanels(int iMasterID, int iUserID, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            List<InfoPanel> lstPanels = new List<InfoPanel>();
            try
            {
                string strSql = @"SELECT P.iPanelId, P.sPanelName, P.sDesc, P.iMasterTypeId, P.iPanelType, P.iTime, P.iTypeId, P.bRecordChange, P.iBuildfrom,
                                    isnull(P.sQuery,'') as sQuery, isnull(P.sUrl,'') as sUrl, isnull(S.iUserId,0) as bAttach,
                                    'vm'+D.sModule+'_'+D.sMasterName as TableName, isnull(S.iSequence,0) as iRow, isnull(S.iRowSpan,1) as iRowSpan
                                  FROM cCore_MasterInfoPanels P With (ReadUncommitted)
                                  LEFT OUTER JOIN (select * from cCore_MasterInfoPanelSeq With (ReadUncommitted) where iUserId=@iUserId and iMasterTypeId=@iMasterTypeId) S on S.iPanelId = P.iPanelId
                                  JOIN cCore_MasterDef D With (ReadUncommitted) on D.iMasterTypeId = P.iMasterTypeId
                                  WHERE P.iMasterTypeId=@iMasterTypeId and isnull(P.iTypeId,0)=0
                                  ORDER BY isnull(S.iUserId,0) desc, isnull(S.iSequence,0)";
                dbCmd = m_db.GetSqlStringCommand(strSql);
                m_db.AddInParameter(dbCmd, "@iUserId", DbType.Int32, iUserID);
                m_db.AddInParameter(dbCmd, "@iMasterTypeId", DbType.Int32, iMasterID);
                using (IDataReader dr = m_db.ExecuteReader(dbCmd))
                {
                    while (dr.Read())
                    {
                        lstPanels.Add(new InfoPanel
                        {
                            PanelId = Convert.ToInt32(dr["iPanelId"]),
                            PanelName = dr["sPanelName"].ToString(),
                            Caption = dr["sPanelName"].ToString(),
                            PanelType = (IPanelType)Convert.ToInt32(dr["iPanelType"]),
                            Desc = dr["sDesc"].ToString(),
                            MasterTypeId = Convert.ToInt32(dr["iMasterTypeId"]),
                            RecordChange = Convert.ToBoolean(dr["bRecordChange"]),
                            IsAdded = Convert.ToInt32(dr["bAttach"]) != 0,
                            Buildfrom = Convert.ToByte(dr["iBuildfrom"]),
                            Time = Convert.ToInt32(dr["iTime"]),
                            Query = dr["sQuery"].ToString(),
                            Url = dr["sUrl"].ToString(),
                            Row = Convert.ToInt32(dr["iRow"]),
                            RowSpan = Convert.ToInt32(dr["iRowSpan"]),
                            TypeID = Convert.ToInt32(dr["iTypeId"] == DBNull.Value ? 0 : dr["iTypeId"]),
                            TableName = dr["TableName"].ToString()
                        });
                    }
                }
                foreach (InfoPanel objPanel in lstPanels)
                {
                    objPanel.FieldsColumns = getInfoPanelFields(objPanel.PanelId);
                    objPanel.VariableColumns = objPanel.Buildfrom == 3 ? getInfoPanelVariables(objPanel.PanelId) : null;
                }
                return lstPanels.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// A message template's text (cCore_MasterCustomTemplate) with its fields filled from the
        /// caller's groups: each &lt;&lt;Group.Field&gt;&gt; (or &lt;&lt;Group.Field.n&gt;&gt; for the
        /// n-th value) takes the field's value, as print layouts are filled (Utilities.GenerateTemplate);
        /// a name no group holds becomes empty. Empty with strErrorMsg set when the template can't be read.
        /// </summary>
        public string GetTemplateMessage(int iTemplateId, HeaderGroup[] arrHeaderGroup, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            string strText = ReadTemplateText(iTemplateId, iCompanyId, ref strErrorMsg);
            return strText == null ? string.Empty : FillTemplate(strText, arrHeaderGroup);
        }

        /// <summary>
        /// Saves a message template (cCore_MasterCustomTemplate) and the fields its body names
        /// (cCore_TemplateFields), the default fields after the template's own: a new one when its
        /// ID is 0, else it replaces the stored one. The template's id, 0 with the error when not saved.
        /// </summary>
        public Int32 SaveCustomTemplate(SMSTemplates objSMSTemplates, string[] arrDefaultFields, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            int iTemplateId = objSMSTemplates.ID;
            strErrorMsg = ParameterizedSql.InTransaction(m_db, objTran =>
            {
                if (iTemplateId == 0)
                    iTemplateId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, objTran, "insert into cCore_MasterCustomTemplate (sTemplateName,sTemplateText,iType,iTemplateScreen) values (@p0,@p1,@p2,@p3); select SCOPE_IDENTITY()",
                        objSMSTemplates.Name, objSMSTemplates.Body, (int)objSMSTemplates.Type, (int)objSMSTemplates.ScreenID));
                else
                {
                    ParameterizedSql.Execute(m_db, objTran, "update cCore_MasterCustomTemplate set sTemplateName=@p0,sTemplateText=@p1,iType=@p2,iTemplateScreen=@p3 where iTemplateId=@p4",
                        objSMSTemplates.Name, objSMSTemplates.Body, (int)objSMSTemplates.Type, (int)objSMSTemplates.ScreenID, iTemplateId);
                    ParameterizedSql.Execute(m_db, objTran, "delete from cCore_TemplateFields where iTemplateId=@p0", iTemplateId);
                }
                foreach (string strField in (objSMSTemplates.BodyFields ?? new string[0]).Concat(arrDefaultFields ?? new string[0]))
                    ParameterizedSql.Execute(m_db, objTran, "insert into cCore_TemplateFields (iTemplateId,sFieldName) values (@p0,@p1)", iTemplateId, strField);
            });
            return string.IsNullOrEmpty(strErrorMsg) ? iTemplateId : 0;
        }

        /// <summary>
        /// The fields an SMS template names (cCore_TemplateFields), each without values; the caller
        /// puts its own fields with their values ahead of them. bNewMessage tells a message being
        /// sent for the first time from one sent again: the fields are the template's either way.
        /// </summary>
        public TemplateFields[] GetSMSTemplateFields(int iTemplateId, int iUserId, int iCompanyId, bool bNewMessage, ref string strErrorMsg)
        {
            return new Authorization().GetSMSTemplateFields(iTemplateId, iCompanyId, ref strErrorMsg).Select(s => new TemplateFields { Name = s }).ToArray();
        }

        /// <summary>
        /// An SMS template's text with its fields filled from the given list: each
        /// &lt;&lt;Field&gt;&gt; or &lt;&lt;Group.Field[.n]&gt;&gt; takes the value of the first field of
        /// that name in the list (so fields put ahead of the template's win).
        /// </summary>
        public string GetSMSTemplateMessage(int iTemplateId, TemplateFields[] arrFields, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            string strText = ReadTemplateText(iTemplateId, iCompanyId, ref strErrorMsg);
            return strText == null ? string.Empty : FillSMSTemplate(strText, arrFields);
        }

        /// <summary>
        /// Replaces each &lt;&lt;[Group.]Field[.n]&gt;&gt; of the text by the value (the n-th, or the
        /// first) of the first field of that name.
        /// </summary>
        internal static string FillSMSTemplate(string strText, TemplateFields[] arrFields)
        {
            StringBuilder sbText = new StringBuilder();
            int iStart = 0;
            while (true)
            {
                int iOpen = strText.IndexOf("<<", iStart, StringComparison.Ordinal);
                int iClose = iOpen < 0 ? -1 : strText.IndexOf(">>", iOpen + 2, StringComparison.Ordinal);
                if (iClose < 0)
                {
                    sbText.Append(strText, iStart, strText.Length - iStart);
                    return sbText.ToString();
                }
                sbText.Append(strText, iStart, iOpen - iStart);
                string[] arrName = strText.Substring(iOpen + 2, iClose - iOpen - 2).Split('.');
                int iIndex;
                string strName = arrName[0];
                if (arrName.Length > 1 && !int.TryParse(arrName[1], out iIndex))
                    strName = arrName[1];
                if (!int.TryParse(arrName[arrName.Length - 1], out iIndex) || arrName.Length == 1)
                    iIndex = 0;
                TemplateFields objField = arrFields == null ? null : arrFields.FirstOrDefault(p => p != null && p.Name == strName);
                if (objField != null && objField.Values != null && iIndex >= 0 && iIndex < objField.Values.Length)
                    sbText.Append(Convert.ToString(objField.Values[iIndex]));
                iStart = iClose + 2;
            }
        }

        /// <summary>
        /// The groups a message template's fields take their values from for one record of a
        /// master type (see GetTextFields). Null with strErrorMsg set when the template or the
        /// record can't be read.
        /// </summary>
        public HeaderGroup[] GetTemplateFields(int iTemplateId, int iMasterTypeId, int iMasterId, int iUserId, int iCompanyId, ref string strErrorMsg)
        {
            string strText = ReadTemplateText(iTemplateId, iCompanyId, ref strErrorMsg);
            if (strText == null)
                return null;
            try
            {
                return GetTextFields(strText, iMasterTypeId, iMasterId, iCompanyId, ref strErrorMsg);
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// A message template's text (cCore_MasterCustomTemplate); null with strErrorMsg set when it
        /// can't be read.
        /// </summary>
        private string ReadTemplateText(int iTemplateId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            DbCommand dbCmd = null;
            try
            {
                dbCmd = m_db.GetSqlStringCommand("select sTemplateText from cCore_MasterCustomTemplate With (ReadUncommitted) where iTemplateId=@iTemplateId");
                m_db.AddInParameter(dbCmd, "@iTemplateId", DbType.Int32, iTemplateId);
                return Convert.ToString(m_db.ExecuteScalar(dbCmd));
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
            finally
            {
                if (dbCmd != null && dbCmd.Connection != null && dbCmd.Connection.State == ConnectionState.Open)
                    dbCmd.Connection.Close();
            }
        }

        /// <summary>
        /// The groups a text's &lt;&lt;Group.Field&gt;&gt; placeholders take their values from for one
        /// record of a master type: one group per group name the text names, holding the named
        /// fields that are columns of the master's table, each with that record's value (none
        /// when the record is not there).
        /// </summary>
        internal HeaderGroup[] GetTextFields(string strText, int iMasterTypeId, int iMasterId, int iCompanyId, ref string strErrorMsg)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            string strTable = new MasterCommon(iCompanyId).GetMasterNameByMasterTypeId(iMasterTypeId, iCompanyId, ref strErrorMsg);
            Dictionary<string, object> dicRecord = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            DbCommand dbCmd = m_db.GetSqlStringCommand("select * from " + strTable + " With (ReadUncommitted) where iMasterId=@iMasterId");
            m_db.AddInParameter(dbCmd, "@iMasterId", DbType.Int32, iMasterId);
            using (IDataReader drRecord = m_db.ExecuteReader(dbCmd))
            {
                if (drRecord.Read())
                {
                    for (int i = 0; i < drRecord.FieldCount; i++)
                        dicRecord[drRecord.GetName(i)] = drRecord.IsDBNull(i) ? null : drRecord.GetValue(i);
                }
            }
            List<HeaderGroup> lstGroups = new List<HeaderGroup>();
            int iStart = 0;
            while (strText != null)
            {
                int iOpen = strText.IndexOf("<<", iStart, StringComparison.Ordinal);
                int iClose = iOpen < 0 ? -1 : strText.IndexOf(">>", iOpen + 2, StringComparison.Ordinal);
                if (iClose < 0)
                    break;
                iStart = iClose + 2;
                string[] arrName = strText.Substring(iOpen + 2, iClose - iOpen - 2).Split('.');
                object objValue;
                if (arrName.Length < 2 || !dicRecord.TryGetValue(arrName[1], out objValue))
                    continue;
                HeaderGroup objGroup = lstGroups.FirstOrDefault(p => p.GroupName == arrName[0]);
                if (objGroup == null)
                {
                    objGroup = new HeaderGroup { MasterId = iMasterTypeId, GroupName = arrName[0], Fields = new TemplateFields[0] };
                    lstGroups.Add(objGroup);
                }
                if (!objGroup.Fields.Any(p => p.Name == arrName[1]))
                    objGroup.Fields = objGroup.Fields.Concat(new[] { new TemplateFields { Name = arrName[1], MasterType = iMasterTypeId, Values = new[] { objValue } } }).ToArray();
            }
            return lstGroups.ToArray();
        }

        /// <summary>
        /// Replaces each &lt;&lt;Group.Field[.n]&gt;&gt; of the text by that field's value (the n-th, or
        /// the first) from the groups.
        /// </summary>
        internal static string FillTemplate(string strText, HeaderGroup[] arrHeaderGroup)
        {
            StringBuilder sbText = new StringBuilder();
            int iStart = 0;
            while (true)
            {
                int iOpen = strText.IndexOf("<<", iStart, StringComparison.Ordinal);
                int iClose = iOpen < 0 ? -1 : strText.IndexOf(">>", iOpen + 2, StringComparison.Ordinal);
                if (iClose < 0)
                {
                    sbText.Append(strText, iStart, strText.Length - iStart);
                    return sbText.ToString();
                }
                sbText.Append(strText, iStart, iOpen - iStart);
                string[] arrName = strText.Substring(iOpen + 2, iClose - iOpen - 2).Split('.');
                string strValue = string.Empty;
                if (arrName.Length >= 2 && arrHeaderGroup != null)
                {
                    HeaderGroup objGroup = arrHeaderGroup.FirstOrDefault(p => p != null && p.GroupName == arrName[0]);
                    TemplateFields objField = objGroup == null || objGroup.Fields == null ? null : objGroup.Fields.FirstOrDefault(p => p != null && p.Name == arrName[1]);
                    int iIndex;
                    if (arrName.Length < 3 || !int.TryParse(arrName[2], out iIndex))
                        iIndex = 0;
                    if (objField != null && objField.Values != null && iIndex >= 0 && iIndex < objField.Values.Length)
                        strValue = Convert.ToString(objField.Values[iIndex]);
                }
                sbText.Append(strValue);
                iStart = iClose + 2;
            }
        }

        /// <summary>
        /// Whether a master table is its master's main table (cCore_MasterTables.bMainTable),
        /// which takes no extra field whatever its name or type.
        /// </summary>
        private bool IsTableTypeIsMain(int iTableId, string strFieldName, int iDataTypeId)
        {
            DbCommand dbCmd = m_db.GetSqlStringCommand("select isnull(bMainTable, 0) from cCore_MasterTables With (ReadUncommitted) where iTableId=@iTableId");
            m_db.AddInParameter(dbCmd, "@iTableId", DbType.Int32, iTableId);
            return Convert.ToBoolean(m_db.ExecuteScalar(dbCmd));
        }

        /// <summary>
        /// Saves an extra field into a master table (SaveField, the master-field procedure that
        /// also adds the column) and gives the column's SQL type in strDatatype; iNull,
        /// strNoOfBytesRequired and bGridCreated stay as given (no grid table is made here).
        /// </summary>
        private bool InsertExtraFieldNew(Fields objField, int iTableId, ref int iNull, ref string strNoOfBytesRequired, ref string strDatatype, ref bool bGridCreated, ref string strErrorMsg)
        {
            strDatatype = GetDatatypeName((MasterDataType)objField.DataTypeId, objField.MaxSize);
            AddField objAddField = new AddField { TableId = iTableId, FieldsDetails = objField };
            return SaveField(ref objAddField, ref strErrorMsg, 0, false);
        }

        /// <summary>
        /// The SQL column type of a field of a data type: text of its size (nvarchar(max) when
        /// it has none), whole numbers int, other numbers decimal, yes/no bit, pictures and files
        /// varbinary(max), dates and times int (the program keeps them as numbers).
        /// </summary>
        private string GetDatatypeName(MasterDataType eDataType, int iMaxSize)
        {
            switch (eDataType)
            {
                case MasterDataType.Integer:
                case MasterDataType.INTEGER:
                case MasterDataType.INT:
                case MasterDataType.Int:
                case MasterDataType.Date:
                case MasterDataType.DATE:
                case MasterDataType.Time:
                case MasterDataType.TIME:
                case MasterDataType.Master:
                    return "int";
                case MasterDataType.Decimal:
                case MasterDataType.DECIMAL:
                case MasterDataType.Numeric:
                case MasterDataType.Money:
                case MasterDataType.Amount:
                case MasterDataType.Quantity:
                    return "decimal(18, 4)";
                case MasterDataType.Boolean:
                case MasterDataType.BOOLEAN:
                case MasterDataType.Bool:
                case MasterDataType.Checkbox:
                    return "bit";
                case MasterDataType.Image:
                case MasterDataType.IMAGE:
                case MasterDataType.BLOB:
                case MasterDataType.Attachment:
                case MasterDataType.Photo:
                    return "varbinary(max)";
                default:
                    return iMaxSize > 0 && iMaxSize <= 4000 ? "nvarchar(" + iMaxSize + ")" : "nvarchar(max)";
            }
        }

        /// <summary>
        /// One external module of an imported master or field (pCore_SaveExternalModule, in the
        /// import's transaction), at the position iModuleId among the link's modules; the ones
        /// imported before it are kept. False with the procedure's message when it is refused.
        /// </summary>
        private bool AddExternalModuleIE(ExternalModules objModule, int iModuleId, int iLinkTypeId, byte iLinkType, ref string strErrorMsg)
        {
            try
            {
                DbCommand dbCmd = m_db.GetStoredProcCommand("pCore_SaveExternalModule");
                m_db.AddInParameter(dbCmd, "@iModuleId", DbType.Int32, iModuleId);
                m_db.AddInParameter(dbCmd, "@iOnEvent", DbType.Int32, objModule.OnEvent);
                m_db.AddInParameter(dbCmd, "@sButton", DbType.String, objModule.ButtonCaption);
                m_db.AddInParameter(dbCmd, "@iModuleType", DbType.Byte, objModule.ModuleType);
                m_db.AddInParameter(dbCmd, "@sModuleName", DbType.String, objModule.ModuleName);
                m_db.AddInParameter(dbCmd, "@sClassName", DbType.String, objModule.ClassName);
                m_db.AddInParameter(dbCmd, "@sFunctionName", DbType.String, objModule.FunctionName);
                m_db.AddInParameter(dbCmd, "@iCallingOrder", DbType.Byte, objModule.CallingOrder);
                m_db.AddInParameter(dbCmd, "@iLinkTypeId", DbType.Int32, iLinkTypeId);
                m_db.AddInParameter(dbCmd, "@iLinkType", DbType.Byte, iLinkType);
                m_db.AddInParameter(dbCmd, "@iAvailableIn", DbType.Byte, objModule.AvailableIn);
                m_db.AddInParameter(dbCmd, "@iExModType", DbType.Byte, (byte)objModule.ExModType);
                m_db.AddInParameter(dbCmd, "@iExecuteOnServer", DbType.Boolean, objModule.ExecuteOnServer);
                dbCmd.Parameters.Add(AddOutParameter("@iErrorNo", DbType.Int32, 0, ParameterDirection.InputOutput));
                dbCmd.Parameters.Add(AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                m_db.ExecuteNonQuery(dbCmd, m_Trans);
                if (Convert.ToInt32(m_db.GetParameterValue(dbCmd, "@iErrorNo")) > 0)
                {
                    strErrorMsg = m_db.GetParameterValue(dbCmd, "@sErrorMsg").ToString();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                strErrorMsg += Environment.NewLine + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The unique constraints of an imported master, saved once its fields carry their new
        /// ids (AddUniqueConstraints); a failure leaves its message in strErrorMsg.
        /// </summary>
        private void AddUniqueConstraintsIE(UniqueConstraints[] arrUniqueConstraints, int iMasterTypeId, ref string strErrorMsg)
        {
            if (arrUniqueConstraints != null && arrUniqueConstraints.Length > 0)
                AddUniqueConstraints(arrUniqueConstraints, iMasterTypeId, ref strErrorMsg);
        }

        /// <summary>
        /// The master types of a company (cCore_MasterDef): id and name. Null with the message
        /// when they can't be read.
        /// </summary>
        private IdNamePair[] GetMastersIdName(int iCompanyId, int iLanguageId, ref string strErrorMsg)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                List<IdNamePair> lstMasters = new List<IdNamePair>();
                using (IDataReader drMasters = objDb.ExecuteReader(CommandType.Text, "select iMasterTypeId, sMasterName from cCore_MasterDef With (ReadUncommitted) order by iMasterTypeId"))
                {
                    while (drMasters.Read())
                        lstMasters.Add(new IdNamePair { ID = Convert.ToInt32(drMasters["iMasterTypeId"]), Name = Convert.ToString(drMasters["sMasterName"]) });
                }
                return lstMasters.ToArray();
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Every master type's customisation (GetMasterCustomizationDtls) as the import compares
        /// it with the imported masters; a type that can't be read is left out with its message.
        /// </summary>
        private Master[] GetAllMastersCustomization(int iUserID, ref string strErrorMsg, int iLanguageId, int iAltLanguageId, int iCompanyId, ExModType? objExModType)
        {
            List<Master> lstMasters = new List<Master>();
            IdNamePair[] arrMasterTypes = GetMastersIdName(iCompanyId, iLanguageId, ref strErrorMsg) ?? new IdNamePair[0];
            foreach (IdNamePair objMasterType in arrMasterTypes)
            {
                Master objMaster = GetMasterCustomizationDtls(iUserID, objMasterType.ID, iCompanyId, iLanguageId, iAltLanguageId, ref strErrorMsg, objExModType ?? ExModType.None);
                if (objMaster != null)
                    lstMasters.Add(objMaster);
            }
            return lstMasters.ToArray();
        }

        /// <summary>
        /// The GST setup's log (EnableGST and the GST field creations write each step's message).
        /// </summary>
        private void GSTErrorLogWriting(string strErrorMsg)
        {
            FConvert.LogFile("GSTFieldCreation.txt", DateTime.Now.ToString() + " " + strErrorMsg);
        }
    }
}
