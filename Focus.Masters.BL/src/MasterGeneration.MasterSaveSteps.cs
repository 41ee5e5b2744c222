using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;
using PSql = Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The master save's own steps (SaveMaster for the API's MasterAPI in piece 2, SaveMasters for
    /// the screen's MasterDataInfo in piece 3): reading the master type's tables, fields, rules and
    /// unique constraints, writing the main, header and body tables, the tree rows, the product
    /// attribute and fixed asset copies, the undo of an authorization on edit, the date alerts and
    /// the portal users. Every write runs in the save's transaction (m_Trans) unless it says
    /// otherwise.
    /// </summary>
    public partial class MasterGeneration : IMaster
    {
        #region Company settings

        /// <summary>
        /// The language flagged bDefault=1; 0 when there is none or the query fails.
        /// </summary>
        byte GetDefaultLangId(int iCompanyId)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                return Convert.ToByte(m_db.ExecuteScalar(CommandType.Text, "select iLanguageId from cCore_LanguageSupported With (ReadUncommitted) where bDefault=1"));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads whether the company runs on a memory-optimized database (tCore_Company_Details.bMemoryDB)
        /// into m_bMemory, which drops the dirty-read hints from later queries; false when it can't be read.
        /// </summary>
        bool IsMemoryDb(int iCompanyId)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                m_bMemory = Convert.ToBoolean(m_db.ExecuteScalar(CommandType.Text, "Select isnull(bMemoryDB,0) from tCore_Company_Details"));
            }
            catch (Exception)
            {
                m_bMemory = false;
            }
            return m_bMemory;
        }

        /// <summary>
        /// Whether the company keeps goods for others (third-party logistics): it has the Storer master.
        /// </summary>
        bool Is3PlEnable(int iCompanyId)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                return PSql.ToInt(PSql.Scalar(m_db, null, "select count(1) from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId=@p0", (int)MasterTypes.Storer)) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Master API: definitions

        /// <summary>
        /// Names each body table that came without a TableName from the first field of its last
        /// row (iMasterId and iRowIndex aside): the master type's body table holding that field.
        /// </summary>
        void SetBodyTableNamesForApi(ref MasterAPI objMasterAPI, int iCompanyId)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                if (objMasterAPI.BodyData == null || objMasterAPI.BodyData.BodyTables == null)
                    return;
                foreach (MAPIBodyTable objTable in objMasterAPI.BodyData.BodyTables)
                {
                    int iRowCount = objTable.GetRowCount();
                    if (!string.IsNullOrEmpty(objTable.TableName) || iRowCount == 0)
                        continue;
                    IdNamePair objField = objTable.MAPIDataRow[iRowCount - 1].Fields.FirstOrDefault(p => p.Name != "iMasterId" && p.Name != "iRowIndex");
                    if (objField == null)
                        continue;
                    objTable.TableName = Convert.ToString(PSql.Scalar(m_db, null, @"select top 1 cCore_MasterTables.sTableName from cCore_MasterTabs With (ReadUncommitted)
                        inner join cCore_MasterTables With (ReadUncommitted) on cCore_MasterTabs.iTabId=cCore_MasterTables.iTabId
                        inner join cCore_MasterFields With (ReadUncommitted) on cCore_MasterFields.iTableId=cCore_MasterTables.iTableId
                        where cCore_MasterTables.bTableType=1 and cCore_MasterFields.sFieldName=@p1
                        and cCore_MasterTabs.iMasterId=(case when @p0>0 then @p0 else (select top 1 iMasterTypeId from cCore_MasterDef With (ReadUncommitted) where sMasterName=@p2) end)",
                        objMasterAPI.MasterTypeId, objField.Name, objMasterAPI.MasterName ?? ""));
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("SetBodyTableNamesForApi", ex);
            }
        }

        /// <summary>
        /// Puts the main table's own values into the API record's header row: name, code, group
        /// flag and the users who created (new records only) and modified it.
        /// </summary>
        void AddMainTableFields()
        {
            if (m_objMasterAPI == null)
                return;
            if (m_objMasterAPI.HeaderData == null)
                m_objMasterAPI.HeaderData = new MAPIHeaderData();
            if (m_objMasterAPI.HeaderData.MAPIDataRow == null)
                m_objMasterAPI.HeaderData.MAPIDataRow = new MAPIDataRow();
            MAPIDataRow objRow = m_objMasterAPI.HeaderData.MAPIDataRow;
            objRow.AddField("sName", m_objMasterAPI.Name);
            objRow.AddField("sCode", m_objMasterAPI.Code);
            objRow.AddField("bGroup", m_objMasterAPI.IsGroup);
            objRow.AddField("iModifiedBy", m_objMasterAPI.UserId);
            if (m_objMasterAPI.MasterId == 0)
                objRow.AddField("iCreatedBy", m_objMasterAPI.UserId);
        }

        /// <summary>
        /// The active rules attached to the master type itself (link type 0), as the save keeps
        /// them; null with the error when they can't be read.
        /// </summary>
        List<MAPIRules> GetRuleConditions(ref string strError, int iMasterTypeId)
        {
            try
            {
                DataTable dt = PSql.Table(m_db, null, @"Select iRuleId, sRuleName, isnull(bOnNewRecord,0) bOnNewRecord, isnull(bOnEdit,0) bOnEdit, isnull(bBeforeSave,0) bBeforeSave
                    from cCore_Rules With (ReadUncommitted) where iLinkType=0 and iLinkTypeId=@p0 and isnull(bActive,1)=1", iMasterTypeId);
                return dt.Rows.Cast<DataRow>().Select(dr => new MAPIRules
                {
                    RuleId = Convert.ToInt32(dr["iRuleId"]),
                    RuleName = Convert.ToString(dr["sRuleName"]),
                    NewRecord = Convert.ToBoolean(dr["bOnNewRecord"]),
                    Edit = Convert.ToBoolean(dr["bOnEdit"]),
                    BeforeSave = Convert.ToBoolean(dr["bBeforeSave"])
                }).ToList();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The master type's unique constraints on its main and header tables, each field
        /// carrying the value the API record holds for it (empty when the record doesn't supply it).
        /// </summary>
        UniqueConstraints[] GetUniqueConstraintsMAPI(MasterAPI objMasterAPI, ref string strError)
        {
            try
            {
                DataTable dt = PSql.Table(m_db, null, @"Select C.iConstraintId, C.sConstraintName, F.iFieldId, F.sFieldName, T.sTableName,
                    isnull(T.bMainTable,0) bMainTable, isnull(T.bTableType,0) bTableType
                    from cCore_UniqueConstraints C With (ReadUncommitted)
                    inner join cCore_ConstraintsFields CF With (ReadUncommitted) on CF.iConstraintId=C.iConstraintId
                    inner join cCore_MasterFields F With (ReadUncommitted) on F.iFieldId=CF.iFieldId
                    inner join cCore_MasterTables T With (ReadUncommitted) on T.iTableId=F.iTableId
                    where C.iMasterTypeId=@p0 order by C.iConstraintId", objMasterAPI.MasterTypeId);
                MAPIDataRow objRow = objMasterAPI.HeaderData == null ? null : objMasterAPI.HeaderData.MAPIDataRow;
                return dt.Rows.Cast<DataRow>().GroupBy(dr => Convert.ToInt32(dr["iConstraintId"])).Select(g => new UniqueConstraints
                {
                    ConstraintId = g.Key,
                    ConstraintName = Convert.ToString(g.First()["sConstraintName"]),
                    ConstraintFields = g.Select(dr =>
                    {
                        IdNamePair objValue = objRow == null ? null : objRow.GetField(Convert.ToString(dr["sFieldName"]));
                        return new ConstraintFields
                        {
                            FieldId = Convert.ToInt32(dr["iFieldId"]),
                            FieldName = Convert.ToString(dr["sFieldName"]),
                            TableName = Convert.ToString(dr["sTableName"]),
                            IsMainTable = Convert.ToBoolean(dr["bMainTable"]),
                            TableType = Convert.ToBoolean(dr["bTableType"]),
                            Value = objValue == null ? "" : ConstraintText(objValue.Tag)
                        };
                    }).ToArray()
                }).ToArray();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// A value as the unique check compares it with the stored one converted to text (a flag
        /// as 1 or 0, a picked master by its id).
        /// </summary>
        private static string ConstraintText(object objValue)
        {
            object objData = ToDbValue(objValue);
            if (objData == DBNull.Value)
                return "";
            if (objData is bool)
                return (bool)objData ? "1" : "0";
            return Convert.ToString(objData, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The master type's header (bTableType 0) and body (1) tables other than the main table,
        /// each with its fields in field order.
        /// </summary>
        MAPITable[] GetMasterAPITablesNFields(int iMasterTypeId)
        {
            try
            {
                return ReadApiFields(iMasterTypeId, false).GroupBy(f => f.Key).Select(g => new MAPITable
                {
                    TableName = g.Key.Name,
                    TableType = g.Key.ID == 1,
                    MAPIFields = g.Select(f => f.Value).ToArray()
                }).ToArray();
            }
            catch (Exception ex)
            {
                LogSaveStep("GetMasterAPITablesNFields", ex);
                return new MAPITable[0];
            }
        }

        /// <summary>
        /// The fields of the master type's main table (bMainTable) or of its other tables, keyed by
        /// their table (Name the table, ID 1 for a body table); information fields are left out.
        /// </summary>
        private List<KeyValuePair<IdNamePair, MAPIField>> ReadApiFields(int iMasterTypeId, bool bMainTable)
        {
            DataTable dt = PSql.Table(m_db, m_Trans, @"Select T.sTableName, isnull(T.bTableType,0) bTableType, F.iFieldId, F.sFieldName, isnull(FD.sCaption,F.sFieldName) sCaption,
                isnull(FD.iDataTypeId,0) iDataTypeId, isnull(F.bSendAlert,0) bSendAlert, isnull(F.iNoOfDays,0) iNoOfDays,
                isnull(F.iUserOrRoleId,0) iUserOrRoleId, isnull(F.iUserOrRoleSelectionFlag,0) iUserOrRoleSelectionFlag
                from cCore_MasterTabs Tab With (ReadUncommitted)
                inner join cCore_MasterTables T With (ReadUncommitted) on T.iTabId=Tab.iTabId
                inner join cCore_MasterFields F With (ReadUncommitted) on F.iTableId=T.iTableId
                left join cCore_Fields FD With (ReadUncommitted) on FD.iFieldId=F.iFieldId
                where Tab.iMasterId=@p0 and isnull(T.bMainTable,0)=@p1 and isnull(F.bInformationField,0)=0
                order by T.iTableId, F.iFieldOrder", iMasterTypeId, bMainTable);
            Dictionary<string, IdNamePair> dicTables = new Dictionary<string, IdNamePair>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<IdNamePair, MAPIField>> lstFields = new List<KeyValuePair<IdNamePair, MAPIField>>();
            foreach (DataRow dr in dt.Rows)
            {
                string strTable = Convert.ToString(dr["sTableName"]);
                if (!dicTables.ContainsKey(strTable))
                    dicTables[strTable] = new IdNamePair(Convert.ToBoolean(dr["bTableType"]) ? 1 : 0, strTable);
                lstFields.Add(new KeyValuePair<IdNamePair, MAPIField>(dicTables[strTable], new MAPIField
                {
                    FieldId = Convert.ToInt32(dr["iFieldId"]),
                    FieldName = Convert.ToString(dr["sFieldName"]),
                    FieldCaption = Convert.ToString(dr["sCaption"]),
                    TableName = strTable,
                    DataTypeId = Convert.ToInt32(dr["iDataTypeId"]),
                    SendDateAlert = Convert.ToBoolean(dr["bSendAlert"]),
                    NoOfDays = Convert.ToInt32(dr["iNoOfDays"]),
                    UserOrRoleId = Convert.ToInt32(dr["iUserOrRoleId"]),
                    UserOrRoleSelectionFlag = Convert.ToInt16(dr["iUserOrRoleSelectionFlag"])
                }));
            }
            return lstFields;
        }

        #endregion

        #region Name, code and unique checks

        /// <summary>
        /// The id of the live record (iStatus below 5) with this name (bSearchByName) or code,
        /// ignoring case; 0 when there is none or the query fails.
        /// </summary>
        int GetMasterId(string strName, string strCode, string strTableName, bool bSearchByName, int iCompanyId)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                return PSql.ToInt(PSql.Scalar(m_db, null, string.Format("Select Top 1 iMasterId from {0} With (ReadUncommitted) where Upper({1})=Upper(@p0) and iStatus<5 and iMasterId>0",
                    QuoteTableName(strTableName), bSearchByName ? "sName" : "sCode"), bSearchByName ? strName ?? "" : strCode ?? ""));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// True when another live record than iMasterId holds this name (bSearchByName) or code;
        /// with iMasterId 0 any match counts. A failed query counts as no match.
        /// </summary>
        bool CheckNameExist(string strName, string strCode, string strTableName, bool bSearchByName, int iMasterId, int iCompanyId)
        {
            int iFound = GetMasterId(strName, strCode, strTableName, bSearchByName, iCompanyId);
            return iFound > 0 && iFound != iMasterId;
        }

        /// <summary>
        /// Checks each unique constraint on the main and header tables against the live records
        /// of the master type other than iMasterId. The first constraint whose values another
        /// record holds sets Exist and names its fields in FieldName; a failed query sets ErrorMessege.
        /// A constraint whose values are all blank is not checked (blank is no value to clash);
        /// constraints on body tables are per row and are left to the body save.
        /// </summary>
        UniqueConstraintsReturnMessege CheckUniqueContraints(int iTreeId, UniqueConstraints[] arrUniqueConstraints, int iMasterId, int iMasterTypeId, int iCompanyId)
        {
            UniqueConstraintsReturnMessege objRet = new UniqueConstraintsReturnMessege { ErrorMessege = "", IncrementalMessege = "", FieldName = "", Save = true, MasterId = iMasterId };
            if (arrUniqueConstraints == null || arrUniqueConstraints.Length == 0)
                return objRet;
            try
            {
                string strError = "";
                string strMain = GetMasterName(iMasterTypeId, iCompanyId, ref strError);
                if (strError.Length > 0)
                {
                    objRet.ErrorMessege = strError;
                    objRet.Save = false;
                    return objRet;
                }
                foreach (UniqueConstraints objConstraint in arrUniqueConstraints)
                {
                    if (objConstraint == null || objConstraint.ConstraintFields == null || objConstraint.ConstraintFields.Length == 0 || objConstraint.ConstraintFields.Any(f => f.TableType)
                        || objConstraint.ConstraintFields.All(f => string.IsNullOrEmpty(f.Value)))
                        continue;
                    StringBuilder sbSql = new StringBuilder(string.Format("select top 1 M.iMasterId from {0} M With (ReadUncommitted)", QuoteTableName(strMain)));
                    StringBuilder sbWhere = new StringBuilder(" where M.iStatus<5 and M.iMasterId>0 and M.iMasterId<>@p0");
                    List<object> lstValues = new List<object> { iMasterId };
                    List<string> lstJoined = new List<string>();
                    foreach (ConstraintFields objField in objConstraint.ConstraintFields)
                    {
                        string strAlias = "M";
                        if (!string.IsNullOrEmpty(objField.TableName) && !string.Equals(objField.TableName, strMain, StringComparison.OrdinalIgnoreCase))
                        {
                            int iJoin = lstJoined.FindIndex(t => string.Equals(t, objField.TableName, StringComparison.OrdinalIgnoreCase));
                            if (iJoin < 0)
                            {
                                lstJoined.Add(objField.TableName);
                                iJoin = lstJoined.Count - 1;
                                sbSql.AppendFormat(" inner join {0} H{1} With (ReadUncommitted) on H{1}.iMasterId=M.iMasterId", QuoteTableName(objField.TableName), iJoin);
                            }
                            strAlias = "H" + iJoin;
                        }
                        sbWhere.AppendFormat(" and isnull(convert(nvarchar(max),{0}.{1}),'')=@p{2}", strAlias, QuoteColumnName(objField.FieldName), lstValues.Count);
                        lstValues.Add(objField.Value ?? "");
                    }
                    if (PSql.ToInt(PSql.Scalar(m_db, null, sbSql.ToString() + sbWhere.ToString(), lstValues.ToArray())) > 0)
                    {
                        objRet.Exist = true;
                        objRet.Save = false;
                        objRet.FieldName = string.Join(",", objConstraint.ConstraintFields.Select(f => string.IsNullOrEmpty(f.FieldCaption) ? f.FieldName : f.FieldCaption));
                        return objRet;
                    }
                }
            }
            catch (Exception ex)
            {
                objRet.ErrorMessege = ex.Message;
                objRet.Save = false;
            }
            return objRet;
        }

        #endregion

        #region Master API: main, header and body tables

        /// <summary>
        /// Inserts the API record into the main table (the header row's fields that are main table
        /// columns, with the created and modified stamps), its name in every supported language and
        /// its tree row under ParentId; returns the new id (0 with strError set on failure).
        /// </summary>
        int InsertMAPIMainTableData(MasterAPI objMasterAPI, ref string strError, string strMasterTableName)
        {
            try
            {
                MAPIDataRow objRow = objMasterAPI.HeaderData.MAPIDataRow;
                long lNow = new FDateTime().NowLong(m_objCalType);
                objRow.AddField("iCreatedDate", lNow);
                objRow.AddField("iModifiedDate", lNow);
                List<string> lstColumns = new List<string>();
                List<object> lstValues = new List<object>();
                foreach (KeyValuePair<IdNamePair, MAPIField> objField in ReadApiFields(objMasterAPI.MasterTypeId, true))
                {
                    IdNamePair objValue = objRow.GetField(objField.Value.FieldName);
                    if (objValue == null || objField.Value.FieldName == "iMasterId" || objField.Value.DataTypeId == 11)
                        continue;
                    lstColumns.Add(QuoteColumnName(objField.Value.FieldName));
                    lstValues.Add(ToDbValue(objValue.Tag));
                }
                string strSql = string.Format("insert into {0} ({1}) values ({2}); select isnull(SCOPE_IDENTITY(),0)", QuoteTableName(strMasterTableName),
                    string.Join(",", lstColumns), string.Join(",", lstColumns.Select((c, i) => "@p" + i)));
                int iNewMasterId = PSql.ToInt(PSql.Scalar(m_db, m_Trans, strSql, lstValues.ToArray()));

                PSql.Execute(m_db, m_Trans, string.Format("insert into {0} (iMasterId,iLanguageId,sName) select @p0,iLanguageId,@p1 from cCore_LanguageSupported With (ReadUncommitted)",
                    QuoteTableName(strMasterTableName + "Language")), iNewMasterId, string.IsNullOrEmpty(objMasterAPI.Alias) ? objMasterAPI.Name ?? "" : objMasterAPI.Alias);

                string strTree = SaveMasterTreeData(iNewMasterId, objMasterAPI.ParentId, objMasterAPI.MasterTypeId, new int[] { objMasterAPI.TreeId }, objMasterAPI.TreeId);
                if (strTree.Length > 0)
                {
                    strError = strTree;
                    return 0;
                }
                m_strName = objMasterAPI.Name;
                m_strCode = objMasterAPI.Code;
                return iNewMasterId;
            }
            catch (Exception ex)
            {
                LogSaveStep("InsertMAPIMainTableData", ex);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Updates the API record's main table row from the header row's main table columns
        /// (creation stamps kept, modified stamp and user set) and its name in the record's language.
        /// </summary>
        void UpdateMAPIMainTableData(MasterAPI objMasterAPI, ref string strError, string strMasterTableName, int iCompanyId, int iUserId)
        {
            try
            {
                MAPIDataRow objRow = objMasterAPI.HeaderData.MAPIDataRow;
                objRow.AddField("iModifiedDate", new FDateTime().NowLong(m_objCalType));
                objRow.AddField("iModifiedBy", iUserId);
                List<string> lstSet = new List<string>();
                List<object> lstValues = new List<object> { objMasterAPI.MasterId };
                foreach (KeyValuePair<IdNamePair, MAPIField> objField in ReadApiFields(objMasterAPI.MasterTypeId, true))
                {
                    string strField = objField.Value.FieldName;
                    IdNamePair objValue = objRow.GetField(strField);
                    if (objValue == null || strField == "iMasterId" || strField == "iCreatedBy" || strField == "iCreatedDate" || objField.Value.DataTypeId == 11)
                        continue;
                    lstSet.Add(string.Format("{0}=@p{1}", QuoteColumnName(strField), lstValues.Count));
                    lstValues.Add(ToDbValue(objValue.Tag));
                }
                if (lstSet.Count > 0)
                    PSql.Execute(m_db, m_Trans, string.Format("update {0} set {1} where iMasterId=@p0", QuoteTableName(strMasterTableName), string.Join(",", lstSet)), lstValues.ToArray());
                PSql.Execute(m_db, m_Trans, string.Format("update {0} set sName=@p1 where iMasterId=@p0 and iLanguageId=@p2", QuoteTableName(strMasterTableName + "Language")),
                    objMasterAPI.MasterId, string.IsNullOrEmpty(objMasterAPI.Alias) ? objMasterAPI.Name ?? "" : objMasterAPI.Alias, objMasterAPI.LanguageId);
                m_strName = objMasterAPI.Name;
                m_strCode = objMasterAPI.Code;
            }
            catch (Exception ex)
            {
                LogSaveStep("UpdateMAPIMainTableData", ex);
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Writes one header table's row of the record from the API values: inserted for a new
        /// record, updated (or inserted when missing) on edit. Only products pass their make
        /// (iProductMake); others pass -1. A date field set to send alerts is kept, with its value,
        /// for CheckNSendDateAlerts. Returns the error, empty on success.
        /// </summary>
        string InsertMAPIHeaderTablesData(MAPIField[] arrFields, List<IdNamePair> lstValues, int iMasterId, bool bIsUpdate, bool bIsGroup, int iProductMake, int iMasterTypeId, int iCompanyId, int iUserId)
        {
            if (arrFields == null || arrFields.Length == 0)
                return "";
            try
            {
                string strTable = QuoteTableName(arrFields[0].TableName);
                List<string> lstColumns = new List<string>();
                List<object> lstParams = new List<object> { iMasterId };
                foreach (MAPIField objField in arrFields)
                {
                    if (objField.FieldName == "iMasterId" || objField.DataTypeId == 11)
                        continue;
                    IdNamePair objValue = lstValues.FirstOrDefault(p => string.Equals(p.Name, objField.FieldName, StringComparison.OrdinalIgnoreCase));
                    object objData;
                    if (objValue != null)
                        objData = objValue.Tag;
                    else if (iProductMake >= 0 && objField.FieldName == "iProductMake")
                        objData = iProductMake;
                    else
                        continue;
                    lstColumns.Add(QuoteColumnName(objField.FieldName));
                    lstParams.Add(ToDbValue(objData));
                    if (objField.SendDateAlert && objData != null)
                    {
                        objField.Value = objData;
                        lstDateAlertFields.Add(objField);
                    }
                }
                string strInsert = string.Format("insert into {0} (iMasterId{1}) values (@p0{2})", strTable,
                    string.Concat(lstColumns.Select(c => "," + c)), string.Concat(lstColumns.Select((c, i) => ",@p" + (i + 1))));
                string strSql = strInsert;
                if (bIsUpdate)
                {
                    strSql = lstColumns.Count == 0
                        ? string.Format("if not exists (select 1 from {0} where iMasterId=@p0) {1}", strTable, strInsert)
                        : string.Format("if exists (select 1 from {0} where iMasterId=@p0) update {0} set {1} where iMasterId=@p0 else {2}", strTable,
                            string.Join(",", lstColumns.Select((c, i) => c + "=@p" + (i + 1))), strInsert);
                }
                PSql.Execute(m_db, m_Trans, strSql, lstParams.ToArray());
                return "";
            }
            catch (Exception ex)
            {
                LogSaveStep("InsertMAPIHeaderTablesData", ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Replaces the record's rows in each body table the API sends (its TableName one of the
        /// master type's body tables): the old rows go, each sent row is inserted with iMasterId
        /// and its position as iRowIndex.
        /// </summary>
        void SaveBodyData(MAPITable[] arrBodyTables, MAPIBodyData objBodyData, ref string strError, bool bIsUpdate, bool bIsGroup, int iMasterId, int iMasterTypeId, int iCompanyId, int iUserId)
        {
            try
            {
                if (objBodyData.BodyTables == null)
                    return;
                foreach (MAPIBodyTable objBody in objBodyData.BodyTables)
                {
                    MAPITable objTable = arrBodyTables.FirstOrDefault(t => string.Equals(t.TableName, objBody.TableName, StringComparison.OrdinalIgnoreCase));
                    if (objTable == null)
                        continue;
                    string strTable = QuoteTableName(objTable.TableName);
                    PSql.Execute(m_db, m_Trans, string.Format("delete from {0} where iMasterId=@p0", strTable), iMasterId);
                    for (int iRow = 0; iRow < objBody.GetRowCount(); iRow++)
                    {
                        List<string> lstColumns = new List<string> { "iMasterId", "iRowIndex" };
                        List<object> lstParams = new List<object> { iMasterId, iRow };
                        foreach (MAPIField objField in objTable.MAPIFields)
                        {
                            IdNamePair objValue = objBody.MAPIDataRow[iRow].GetField(objField.FieldName);
                            if (objValue == null || objField.FieldName == "iMasterId" || objField.FieldName == "iRowIndex" || objField.DataTypeId == 11)
                                continue;
                            lstColumns.Add(QuoteColumnName(objField.FieldName));
                            lstParams.Add(ToDbValue(objValue.Tag));
                        }
                        PSql.Execute(m_db, m_Trans, string.Format("insert into {0} ({1}) values ({2})", strTable, string.Join(",", lstColumns),
                            string.Join(",", lstColumns.Select((c, i) => "@p" + i))), lstParams.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveBodyData", ex);
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A value as the API sends it, as it is stored: a picked master (IdNamePair, or the
        /// MasterField a master-link field is sent as) by its id, null as DBNull.
        /// </summary>
        internal static object ToDbValue(object objValue)
        {
            if (objValue == null)
                return DBNull.Value;
            if (objValue is MasterField)
                return ((MasterField)objValue).MasterId;
            IdNamePair objPair = objValue as IdNamePair;
            return objPair != null ? (object)objPair.ID : objValue;
        }

        #endregion

        #region Screen save: main and body tables

        /// <summary>
        /// Inserts the screen's record into the default main table (piece 4's InsertMainTableAttributes
        /// with the record's own name and code under its parent) and returns its id by ref;
        /// the error, empty on success. The record keeps the group and attribute flags it is sent
        /// with: InsertMainTableAttributes marks its rows as attribute products while attributes
        /// are given, which only the copies made from them are.
        /// </summary>
        string InsertMainTableData(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, ref int iMasterId)
        {
            ReadNameAndCode(objMasterDataInfo.MasterData[iMasterDataLoop]);
            ProdAttributeDtls[] arrAttributes = objMasterDataInfo.ProdAttributes;
            objMasterDataInfo.ProdAttributes = null;
            try
            {
                return InsertMainTableAttributes(iMasterDataLoop, objMasterDataInfo, objMasterDataInfo.MasterTreeInfo.ParentId, m_strName, m_strCode, ref iMasterId);
            }
            finally
            {
                objMasterDataInfo.ProdAttributes = arrAttributes;
            }
        }

        /// <summary>
        /// Updates the record's row of the default main table from the screen's values (the
        /// creation stamps kept, modified date and user set; empty numbers stored as 0) after its
        /// audit trail is written, and its name in the screen's language. The error, empty on success.
        /// </summary>
        string UpdateMainTableData(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, int iMasterId, int iCompanyId, int UserId)
        {
            try
            {
                MasterTableData objTable = objMasterDataInfo.MasterData[iMasterDataLoop];
                ReadNameAndCode(objTable);
                string strAudit = SaveHeaderAuditTrial(iMasterDataLoop, objMasterDataInfo, iMasterId, iCompanyId, UserId);
                if (strAudit.Length > 0)
                    return strAudit;
                object[] arrValues = objTable.FormData[0].ObjData[0];
                DbCommand dbCommand = m_db.GetSqlStringCommand("");
                List<string> lstSet = new List<string>();
                for (int i = 0; i < objTable.FieldProperties.Length; i++)
                {
                    FieldInfo objField = objTable.FieldProperties[i];
                    if (objField.FieldName == "iMasterId" || objField.FieldName == "iCreatedDate" || objField.FieldName == "iCreatedBy" || objField.InformationField || objField.DataTypeId == 11)
                        continue;
                    object objValue = arrValues[i];
                    if (objField.FieldName == "iModifiedDate")
                        objValue = new FDateTime().NowLong(m_objCalType);
                    else if (objField.FieldName == "iModifiedBy")
                        objValue = UserId;
                    DbType eDbType = GetDataType(objField.DataTypeId);
                    if ((eDbType == DbType.Int16 || eDbType == DbType.Int32 || eDbType == DbType.Int64 || eDbType == DbType.Decimal || eDbType == DbType.Double) && Convert.ToString(objValue) == string.Empty)
                        objValue = 0;
                    lstSet.Add(string.Format("{0}=@Param{1}", QuoteColumnName(objField.FieldName), i));
                    m_db.AddInParameter(dbCommand, "@Param" + i, eDbType, objValue ?? DBNull.Value);
                }
                if (lstSet.Count > 0)
                {
                    m_db.AddInParameter(dbCommand, "@MasterId", DbType.Int32, iMasterId);
                    dbCommand.CommandText = string.Format("update {0} set {1} where iMasterId=@MasterId", QuoteTableName(objTable.TableName), string.Join(",", lstSet));
                    dbCommand.CommandTimeout = 0;
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                }
                PSql.Execute(m_db, m_Trans, string.Format("update {0} set sName=@p1 where iMasterId=@p0 and iLanguageId=@p2", QuoteTableName(objTable.TableName + "Language")), iMasterId, m_strName, m_iLanguageId);
                return "";
            }
            catch (Exception ex)
            {
                LogSaveStep("UpdateMainTableData", ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Keeps the name and code the screen sends for the main table (its first row) in
        /// m_strName and m_strCode, which the attribute copies and the in-memory update use.
        /// </summary>
        private void ReadNameAndCode(MasterTableData objTable)
        {
            if (objTable.FormData == null || objTable.FormData.Length == 0 || objTable.FormData[0].ObjData == null || objTable.FormData[0].ObjData.Length == 0)
                return;
            for (int i = 0; i < objTable.FieldProperties.Length; i++)
            {
                if (objTable.FieldProperties[i].FieldName == "sName")
                    m_strName = Convert.ToString(objTable.FormData[0].ObjData[0][i]);
                else if (objTable.FieldProperties[i].FieldName == "sCode")
                    m_strCode = Convert.ToString(objTable.FormData[0].ObjData[0][i]);
            }
        }

        /// <summary>
        /// Replaces the record's rows of one body table with the screen's rows (every row of every
        /// form data block, in order), iMasterId and iRowIndex set by the save; empty numbers are
        /// stored as 0. The error, empty on success.
        /// </summary>
        string InsertBodyData(int iMasterDataLoop, MasterDataInfo objMasterDataInfo, int iMasterId, int iCompanyId)
        {
            try
            {
                MasterTableData objTable = objMasterDataInfo.MasterData[iMasterDataLoop];
                string strTable = QuoteTableName(objTable.TableName);
                PSql.Execute(m_db, m_Trans, string.Format("delete from {0} where iMasterId=@p0", strTable), iMasterId);
                if (objTable.FormData == null)
                    return "";
                int iRowIndex = 0;
                foreach (object[] arrRow in objTable.FormData.Where(f => f != null && f.ObjData != null).SelectMany(f => f.ObjData))
                {
                    if (arrRow == null)
                        continue;
                    DbCommand dbCommand = m_db.GetSqlStringCommand("");
                    List<string> lstColumns = new List<string> { "iMasterId", "iRowIndex" };
                    m_db.AddInParameter(dbCommand, "@MasterId", DbType.Int32, iMasterId);
                    m_db.AddInParameter(dbCommand, "@RowIndex", DbType.Int32, iRowIndex);
                    List<string> lstParams = new List<string> { "@MasterId", "@RowIndex" };
                    for (int i = 0; i < objTable.FieldProperties.Length && i < arrRow.Length; i++)
                    {
                        FieldInfo objField = objTable.FieldProperties[i];
                        if (objField.FieldName == "iMasterId" || objField.FieldName == "iRowIndex" || objField.InformationField || objField.DataTypeId == 11)
                            continue;
                        DbType eDbType = GetDataType(objField.DataTypeId);
                        object objValue = arrRow[i];
                        if ((eDbType == DbType.Int16 || eDbType == DbType.Int32 || eDbType == DbType.Int64 || eDbType == DbType.Decimal || eDbType == DbType.Double) && Convert.ToString(objValue) == string.Empty)
                            objValue = 0;
                        lstColumns.Add(QuoteColumnName(objField.FieldName));
                        lstParams.Add("@Param" + i);
                        m_db.AddInParameter(dbCommand, "@Param" + i, eDbType, objValue ?? DBNull.Value);
                    }
                    dbCommand.CommandText = string.Format("insert into {0} ({1}) values ({2})", strTable, string.Join(",", lstColumns), string.Join(",", lstParams));
                    dbCommand.CommandTimeout = 0;
                    m_db.ExecuteNonQuery(dbCommand, m_Trans);
                    iRowIndex++;
                }
                return "";
            }
            catch (Exception ex)
            {
                LogSaveStep("InsertBodyData", ex);
                return ex.Message;
            }
        }

        #endregion

        #region Trees

        /// <summary>
        /// Whether the table belongs to one of the master type's tree tabs (TabType.TreeType).
        /// </summary>
        bool IsTreeTable(int iMasterTypeId, string strTableName)
        {
            return PSql.ToInt(PSql.Scalar(m_db, m_Trans, @"select count(1) from cCore_MasterTabs Tab With (ReadUncommitted)
                inner join cCore_MasterTables T With (ReadUncommitted) on T.iTabId=Tab.iTabId
                where Tab.iMasterId=@p0 and Tab.iTabType=@p1 and T.sTableName=@p2", iMasterTypeId, (int)TabType.TreeType, strTableName ?? "")) > 0;
        }

        /// <summary>
        /// A new record whose tree tab comes without rows takes its parent's rows of that tab (the
        /// parent in the record's tree), as its own.
        /// </summary>
        void FrameTreeData(int iMasterTypeId, string strMasterTableName, string strTreeTableName, int iMasterId, int iTreeId, MasterTableData objTableData, ref string strError)
        {
            try
            {
                if (objTableData.FormData != null && objTableData.FormData.Any(f => f != null && f.ObjData != null && f.ObjData.Length > 0))
                    return;
                int iParentId = PSql.ToInt(PSql.Scalar(m_db, m_Trans, string.Format("select iParentId from {0} where iTreeId=@p0 and iMasterId=@p1",
                    QuoteTableName(strMasterTableName + "TreeDetails")), iTreeId, iMasterId));
                if (iParentId <= 0)
                    return;
                DataTable dt = PSql.Table(m_db, m_Trans, string.Format("select * from {0} where iMasterId=@p0 order by iRowIndex", QuoteTableName(strTreeTableName)), iParentId);
                objTableData.FormData = new MasterFormData[]
                {
                    new MasterFormData
                    {
                        ObjData = dt.Rows.Cast<DataRow>().Select(dr => objTableData.FieldProperties.Select(f =>
                            f.FieldName == "iMasterId" ? (object)iMasterId : (dt.Columns.Contains(f.FieldName) && dr[f.FieldName] != DBNull.Value ? dr[f.FieldName] : null)).ToArray()).ToArray()
                    }
                };
            }
            catch (Exception ex)
            {
                LogSaveStep("FrameTreeData", ex);
                strError = ex.Message;
            }
        }

        /// <summary>
        /// When a group is edited, its rows of a tree tab that propagates its data (bPropagateData)
        /// replace those of every record under it in the tree.
        /// </summary>
        void PropagateTreeTabData(int iMasterTypeId, bool bGroup, string strMasterTableName, string strTreeTableName, int iMasterId, int iTreeId, ref string strError)
        {
            try
            {
                if (!bGroup)
                    return;
                bool bPropagate = PSql.ToInt(PSql.Scalar(m_db, m_Trans, @"select count(1) from cCore_MasterTabs Tab With (ReadUncommitted)
                    inner join cCore_MasterTables T With (ReadUncommitted) on T.iTabId=Tab.iTabId
                    where Tab.iMasterId=@p0 and T.sTableName=@p1 and isnull(Tab.bPropagateData,0)=1", iMasterTypeId, strTreeTableName ?? "")) > 0;
                if (!bPropagate)
                    return;
                List<string> lstColumns = PSql.Table(m_db, m_Trans, @"select F.sFieldName from cCore_MasterFields F With (ReadUncommitted)
                    inner join cCore_MasterTables T With (ReadUncommitted) on T.iTableId=F.iTableId
                    where T.sTableName=@p0 and F.sFieldName<>'iMasterId' and isnull(F.bInformationField,0)=0", strTreeTableName)
                    .Rows.Cast<DataRow>().Select(dr => QuoteColumnName(Convert.ToString(dr[0]))).ToList();
                string strChildren = string.Format(@";with Children as (select iMasterId from {0} where iTreeId=@p0 and iParentId=@p1
                    union all select T.iMasterId from {0} T inner join Children C on T.iParentId=C.iMasterId where T.iTreeId=@p0) ", QuoteTableName(strMasterTableName + "TreeDetails"));
                string strTable = QuoteTableName(strTreeTableName);
                PSql.Execute(m_db, m_Trans, strChildren + string.Format("delete from {0} where iMasterId in (select iMasterId from Children)", strTable), iTreeId, iMasterId);
                PSql.Execute(m_db, m_Trans, strChildren + string.Format("insert into {0} (iMasterId{1}) select C.iMasterId{2} from {0} S cross join Children C where S.iMasterId=@p1",
                    strTable, string.Concat(lstColumns.Select(c => "," + c)), string.Concat(lstColumns.Select(c => ",S." + c))), iTreeId, iMasterId);
            }
            catch (Exception ex)
            {
                LogSaveStep("PropagateTreeTabData", ex);
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Builds the master type's automatic trees for the saved record (pCore_CreateAutoTree);
        /// the procedure's error comes back in ErrorMessege.
        /// </summary>
        UniqueConstraintsReturnMessege CreateAutoTree(string strMasterTableName, int iMasterTypeId, int iMasterId, int iCompanyId)
        {
            UniqueConstraintsReturnMessege objRet = new UniqueConstraintsReturnMessege { ErrorMessege = "", IncrementalMessege = "", Save = true, MasterId = iMasterId };
            try
            {
                MasterCommon objCommon = new MasterCommon(iCompanyId);
                DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_CreateAutoTree");
                m_db.AddInParameter(dbCommand, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
                m_db.AddInParameter(dbCommand, "@iMasterId", DbType.Int32, iMasterId);
                m_db.AddInParameter(dbCommand, "@sMasterName", DbType.String, strMasterTableName);
                dbCommand.Parameters.Add(objCommon.AddOutParameter("@iErrorNo", DbType.Int16, 0, ParameterDirection.InputOutput));
                dbCommand.Parameters.Add(objCommon.AddOutParameter("@sErrorMsg", DbType.String, "", ParameterDirection.InputOutput));
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
                objRet.ErrorMessege = Convert.ToString(m_db.GetParameterValue(dbCommand, "@sErrorMsg"));
            }
            catch (Exception ex)
            {
                LogSaveStep("CreateAutoTree", ex);
                objRet.ErrorMessege = ex.Message;
            }
            objRet.Save = objRet.ErrorMessege.Length == 0;
            return objRet;
        }

        /// <summary>
        /// Moves the chosen records under the saved group in the tree (their level one below it).
        /// </summary>
        void SaveSelectedRows(int iMasterId, int[] arrMasterIds, string strMasterTableName, int iTreeId)
        {
            string strTree = QuoteTableName(strMasterTableName + "TreeDetails");
            foreach (int iSelected in arrMasterIds.Where(id => id != iMasterId))
            {
                PSql.Execute(m_db, m_Trans, string.Format(@"update {0} set iParentId=@p0,
                    iLevel=isnull((select iLevel from {0} where iTreeId=@p1 and iMasterId=@p0),0)+1 where iTreeId=@p1 and iMasterId=@p2", strTree), iMasterId, iTreeId, iSelected);
            }
        }

        /// <summary>
        /// The screen's add-group selection: its rows moved under the saved group in the
        /// selection's tree. The error, empty on success.
        /// </summary>
        string SaveSelectedRows(int iMasterId, MasterDataInfo objMasterDataInfo)
        {
            try
            {
                SaveSelectedRows(iMasterId, objMasterDataInfo.AddGroup.SelectedRows, "m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName, objMasterDataInfo.AddGroup.TreeId);
                return "";
            }
            catch (Exception ex)
            {
                LogSaveStep("SaveSelectedRows", ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Places the records in the tree under iParentId from the destination sequence on, the
        /// records already there from that sequence moved down to make room.
        /// </summary>
        ReturnMessege InsertAtSelectedRows(string strMasterName, string strModule, int iTreeId, int[] arrMasterIds, int iDestinationSequence, int iParentId, int iCompanyId)
        {
            ReturnMessege objRet = new ReturnMessege { ErrorMessege = "", Value = "" };
            try
            {
                string strTree = QuoteTableName("m" + strModule + "_" + strMasterName + "TreeDetails");
                PSql.Execute(m_db, m_Trans, string.Format("update {0} set iSequence=iSequence+@p0 where iTreeId=@p1 and iParentId=@p2 and iSequence>=@p3", strTree),
                    arrMasterIds.Length, iTreeId, iParentId, iDestinationSequence);
                for (int i = 0; i < arrMasterIds.Length; i++)
                {
                    PSql.Execute(m_db, m_Trans, string.Format(@"declare @iLevel int = isnull((select iLevel from {0} where iTreeId=@p0 and iMasterId=@p2),0)+1
                        if exists (select 1 from {0} where iTreeId=@p0 and iMasterId=@p1)
                            update {0} set iParentId=@p2, iSequence=@p3, iLevel=@iLevel where iTreeId=@p0 and iMasterId=@p1
                        else
                            insert into {0} (iTreeId,iMasterId,iParentId,iSequence,iLevel) values (@p0,@p1,@p2,@p3,@iLevel)", strTree),
                        iTreeId, arrMasterIds[i], iParentId, iDestinationSequence + i);
                }
                objRet.Saved = true;
            }
            catch (Exception ex)
            {
                LogSaveStep("InsertAtSelectedRows", ex);
                objRet.ErrorMessege = ex.Message;
            }
            return objRet;
        }

        #endregion

        #region Auto numbering

        /// <summary>
        /// The new record's numbered (increment behaviour) fields that the screen sends empty, which
        /// the save fills; none for an edited record. Null with the error in strID when they can't be read.
        /// </summary>
        FieldProperties[] CheckIncrementOnSave(MasterDataInfo objMasterDataInfo, int iMasterId, ref string strID, int iCompanyId)
        {
            if (iMasterId != 0)
                return new FieldProperties[0];
            try
            {
                DataTable dt = PSql.Table(m_db, m_Trans, @"select F.iFieldId, F.sFieldName, T.sTableName from cCore_MasterFields F With (ReadUncommitted)
                    inner join cCore_MasterTables T With (ReadUncommitted) on T.iTableId=F.iTableId
                    inner join cCore_MasterTabs Tab With (ReadUncommitted) on Tab.iTabId=T.iTabId
                    where Tab.iMasterId=@p0 and F.iBehaviour=@p1", objMasterDataInfo.MasterTreeInfo.MasterTypeId, (int)FocusEnums.Misc.FieldBehaviour.INCREMENT);
                return dt.Rows.Cast<DataRow>().Select(dr => new FieldProperties
                {
                    FieldId = Convert.ToInt32(dr["iFieldId"]),
                    FieldName = Convert.ToString(dr["sFieldName"]),
                    TableName = Convert.ToString(dr["sTableName"])
                }).Where(f => objMasterDataInfo.MasterData.Any(t => string.Equals(t.TableName, f.TableName, StringComparison.OrdinalIgnoreCase) && t.FieldProperties.Any(p => p.FieldName == f.FieldName))
                    && Convert.ToString(FormValue(objMasterDataInfo, f.TableName, f.FieldName)).Trim().Length == 0).ToArray();
            }
            catch (Exception ex)
            {
                strID = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Fills each numbered field with its next value (GetIncremetalValue, the record's other
        /// header values given for the parts that take them); Value lists the values given.
        /// </summary>
        ReturnMessege RefillIncrementValue(ref MasterDataInfo objMasterDataInfo, FieldProperties[] arrFields)
        {
            ReturnMessege objRet = new ReturnMessege { ErrorMessege = "", Value = "" };
            List<string> lstGiven = new List<string>();
            MasterDataInfo objInfo = objMasterDataInfo;
            IdNamePair[] arrValues = objInfo.MasterData.Where(t => !t.TableType && t.FormData != null && t.FormData.Length > 0 && t.FormData[0].ObjData != null && t.FormData[0].ObjData.Length > 0)
                .SelectMany(t => t.FieldProperties.Select((f, i) => new IdNamePair(f.FieldId, f.FieldName, t.FormData[0].ObjData[0][i]))).ToArray();
            foreach (FieldProperties objField in arrFields)
            {
                ReturnMessege objValue = GetIncremetalValue(new SaveFieldIncrement
                {
                    MasterTypeId = objInfo.MasterTreeInfo.MasterTypeId,
                    FieldId = objField.FieldId,
                    FieldName = objField.FieldName,
                    TableName = objField.TableName,
                    FieldValues = arrValues
                }, true, m_iCompanyId);
                if (!string.IsNullOrEmpty(objValue.ErrorMessege))
                {
                    objRet.ErrorMessege = objValue.ErrorMessege;
                    return objRet;
                }
                MasterTableData objTable = objInfo.MasterData.First(t => string.Equals(t.TableName, objField.TableName, StringComparison.OrdinalIgnoreCase));
                objTable.FormData[0].ObjData[0][Array.FindIndex(objTable.FieldProperties, f => f.FieldName == objField.FieldName)] = objValue.Value;
                lstGiven.Add(objValue.Value);
            }
            objRet.Saved = lstGiven.Count > 0;
            objRet.Value = string.Join(", ", lstGiven);
            return objRet;
        }

        /// <summary>
        /// The value the screen sends for a header field (first row of its table); null when the
        /// table or field isn't sent.
        /// </summary>
        private static object FormValue(MasterDataInfo objMasterDataInfo, string strTableName, string strFieldName)
        {
            MasterTableData objTable = objMasterDataInfo.MasterData.FirstOrDefault(t => string.Equals(t.TableName, strTableName, StringComparison.OrdinalIgnoreCase));
            if (objTable == null || objTable.FormData == null || objTable.FormData.Length == 0 || objTable.FormData[0].ObjData == null || objTable.FormData[0].ObjData.Length == 0)
                return null;
            int iField = Array.FindIndex(objTable.FieldProperties, f => f.FieldName == strFieldName);
            return iField < 0 ? null : objTable.FormData[0].ObjData[0][iField];
        }

        #endregion

        #region Product attributes and fixed assets

        /// <summary>
        /// The product's attribute values, one combination each of the attributes' values (one
        /// value of each attribute number): the names and codes, in attribute number order.
        /// </summary>
        private static List<ProdAttributeDtls[]> AttributeCombinations(IEnumerable<ProdAttributeDtls> arrAttributes)
        {
            List<ProdAttributeDtls[]> lstCombinations = new List<ProdAttributeDtls[]> { new ProdAttributeDtls[0] };
            foreach (IGrouping<int, ProdAttributeDtls> objAttribute in arrAttributes.Where(a => a != null).GroupBy(a => a.AttrNo).OrderBy(g => g.Key))
            {
                lstCombinations = lstCombinations.SelectMany(c => objAttribute.Select(v => c.Concat(new[] { v }).ToArray())).ToList();
            }
            return lstCombinations.Where(c => c.Length > 0).ToList();
        }

        /// <summary>
        /// Keeps the combination's values by attribute number (sAttr0 … sAttr5, tab separated) for
        /// SaveProdAttributesMap.
        /// </summary>
        private static string AttributeMapText(ProdAttributeDtls[] arrCombination)
        {
            string[] arrAttr = new string[6];
            foreach (ProdAttributeDtls objValue in arrCombination.Where(a => a.AttrNo >= 0 && a.AttrNo < 6))
                arrAttr[objValue.AttrNo] = objValue.Name;
            return string.Join("\t", arrAttr.Select(a => a ?? ""));
        }

        /// <summary>
        /// Creates a product for each combination of the API product's attribute values under the
        /// product (name and code followed by the values' names and codes, its header tables from
        /// the product's header values); a combination whose code already exists keeps that
        /// product. m_lstMasterId gets the ids and m_lstStrAttributes their values.
        /// </summary>
        void SaveProductAttributesInLoop(MasterAPI objMasterAPI, int iParentId, MAPITable[] arrTables, string strMasterTableName, ref string strError, int iCompanyId, int iUserId)
        {
            m_lstMasterId.Clear();
            m_lstStrAttributes.Clear();
            foreach (ProdAttributeDtls[] arrCombination in AttributeCombinations(objMasterAPI.ProductAttributes.ProdAttributes))
            {
                string strName = objMasterAPI.Name + "-" + string.Join("-", arrCombination.Select(a => a.Name));
                string strCode = objMasterAPI.Code + "-" + string.Join("-", arrCombination.Select(a => a.Code));
                int iId = GetMasterId(strName, strCode, strMasterTableName, false, iCompanyId);
                if (iId == 0)
                {
                    iId = InsertApiCopy(objMasterAPI, strName, strCode, iParentId, arrTables, strMasterTableName, ref strError, iCompanyId, iUserId, true);
                    if (strError.Length > 0)
                        return;
                }
                m_lstMasterId.Add(iId);
                m_lstStrAttributes.Add(AttributeMapText(arrCombination));
            }
        }

        /// <summary>
        /// Inserts a copy of the API record under another name and code and parent (an attribute
        /// product, marked bIsAttribute, or a further fixed asset) with its header tables; the new id.
        /// </summary>
        private int InsertApiCopy(MasterAPI objMasterAPI, string strName, string strCode, int iParentId, MAPITable[] arrTables, string strMasterTableName, ref string strError, int iCompanyId, int iUserId, bool bAttribute)
        {
            MAPIDataRow objRow = new MAPIDataRow();
            foreach (IdNamePair objField in objMasterAPI.HeaderData.MAPIDataRow.Fields)
                objRow.AddField(objField.Name, objField.Tag);
            objRow.AddField("sName", strName);
            objRow.AddField("sCode", strCode);
            objRow.AddField("bGroup", false);
            if (bAttribute)
                objRow.AddField("bIsAttribute", true);
            MasterAPI objCopy = new MasterAPI
            {
                MasterTypeId = objMasterAPI.MasterTypeId,
                MasterName = objMasterAPI.MasterName,
                ModuleName = objMasterAPI.ModuleName,
                Name = strName,
                Code = strCode,
                Alias = strName,
                ParentId = iParentId,
                TreeId = objMasterAPI.TreeId,
                UserId = objMasterAPI.UserId,
                CompanyId = objMasterAPI.CompanyId,
                LanguageId = objMasterAPI.LanguageId,
                AlternateLanguageId = objMasterAPI.AlternateLanguageId,
                HeaderData = new MAPIHeaderData { MAPIDataRow = objRow }
            };
            int iId = InsertMAPIMainTableData(objCopy, ref strError, strMasterTableName);
            foreach (MAPITable objTable in arrTables.Where(t => !t.TableType))
            {
                if (strError.Length > 0)
                    break;
                strError = InsertMAPIHeaderTablesData(objTable.MAPIFields, objRow.Fields, iId, false, false, objMasterAPI.MasterTypeId == (int)MasterTypes.Product ? objMasterAPI.ProductMake : -1, objMasterAPI.MasterTypeId, iCompanyId, iUserId);
            }
            return iId;
        }

        /// <summary>
        /// The screen's version of SaveProductAttributesInLoop: each combination a product under
        /// iMasterId through piece 4's InsertMainTableAttributes, its other header tables through
        /// InsertHeaderData. False with strError when one fails.
        /// </summary>
        bool SaveMasterAttrInLoop(MasterDataInfo objMasterDataInfo, string strName, string strCode, ref string strError, int iCompanyId, int iMasterId, int UserId)
        {
            m_lstMasterId.Clear();
            m_lstStrAttributes.Clear();
            int iMain = Array.FindIndex(objMasterDataInfo.MasterData, t => !t.TableType && t.Default);
            string strTable = "m" + objMasterDataInfo.MasterTreeInfo.Module + "_" + objMasterDataInfo.MasterTreeInfo.MasterName;
            foreach (ProdAttributeDtls[] arrCombination in AttributeCombinations(objMasterDataInfo.ProdAttributes))
            {
                string strAttrName = strName + "-" + string.Join("-", arrCombination.Select(a => a.Name));
                string strAttrCode = strCode + "-" + string.Join("-", arrCombination.Select(a => a.Code));
                int iId = GetMasterId(strAttrName, strAttrCode, strTable, false, iCompanyId);
                if (iId == 0)
                {
                    strError = InsertScreenCopy(objMasterDataInfo, iMain, iMasterId, strAttrName, strAttrCode, ref iId, iCompanyId, UserId);
                    if (strError.Length > 0)
                        return false;
                }
                else
                {
                    m_lstMasterId.Add(iId);
                }
                m_lstStrAttributes.Add(AttributeMapText(arrCombination));
            }
            return true;
        }

        /// <summary>
        /// Inserts a copy of the screen's record (main table through InsertMainTableAttributes,
        /// which adds its id to m_lstMasterId; other header tables through InsertHeaderData).
        /// </summary>
        private string InsertScreenCopy(MasterDataInfo objMasterDataInfo, int iMain, int iParentId, string strName, string strCode, ref int iNewMasterId, int iCompanyId, int UserId)
        {
            if (iMain < 0)
                return "No main table to save";
            string strResult = InsertMainTableAttributes(iMain, objMasterDataInfo, iParentId, strName, strCode, ref iNewMasterId);
            for (int i = 0; i < objMasterDataInfo.MasterData.Length && strResult.Length == 0; i++)
            {
                if (!objMasterDataInfo.MasterData[i].TableType && !objMasterDataInfo.MasterData[i].Default)
                    strResult = InsertHeaderData(i, objMasterDataInfo, iNewMasterId, iCompanyId, UserId);
            }
            return strResult;
        }

        /// <summary>
        /// The screen's fixed asset saved as one asset a unit: assets 2 … iNoOfAssets created beside
        /// it (name and code followed by their number); m_lstMasterId gets their ids.
        /// </summary>
        bool SaveMasterAssetsInLoop(MasterDataInfo objMasterDataInfo, string strName, string strCode, ref string strError, int iCompanyId, int UserId)
        {
            m_lstMasterId.Clear();
            int iMain = Array.FindIndex(objMasterDataInfo.MasterData, t => !t.TableType && t.Default);
            for (int iAsset = 2; iAsset <= objMasterDataInfo.iNoOfAssets; iAsset++)
            {
                int iId = 0;
                strError = InsertScreenCopy(objMasterDataInfo, iMain, objMasterDataInfo.MasterTreeInfo.ParentId, strName + "-" + iAsset, strCode + "-" + iAsset, ref iId, iCompanyId, UserId);
                if (strError.Length > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The API's version of SaveMasterAssetsInLoop.
        /// </summary>
        void SaveFixedAssetsInLoop(MasterAPI objMasterAPI, int iMasterId, MAPITable[] arrTables, string strMasterTableName, ref string strError, int iCompanyId, int iUserId)
        {
            m_lstMasterId.Clear();
            for (int iAsset = 2; iAsset <= objMasterAPI.iNoOfAssets; iAsset++)
            {
                int iId = InsertApiCopy(objMasterAPI, objMasterAPI.Name + "-" + iAsset, objMasterAPI.Code + "-" + iAsset, objMasterAPI.ParentId, arrTables, strMasterTableName, ref strError, iCompanyId, iUserId, false);
                if (strError.Length > 0)
                    return;
                m_lstMasterId.Add(iId);
            }
        }

        /// <summary>
        /// Each asset of a split fixed asset (the saved one and the ones created beside it) holds a
        /// quantity of one.
        /// </summary>
        void UpdateFixedAssetQty(List<int> lstMasterIds, int iMasterId, ref string strError)
        {
            try
            {
                foreach (int iId in new[] { iMasterId }.Concat(lstMasterIds).Distinct())
                    PSql.Execute(m_db, m_Trans, "update muFixA_FixedAsset set iQuantity=1 where iMasterId=@p0", iId);
            }
            catch (Exception ex)
            {
                LogSaveStep("UpdateFixedAssetQty", ex);
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Removes the product's attribute values (mCore_Product_Attrs).
        /// </summary>
        void DeleteAttributes(int iMasterId, ref string strError)
        {
            try
            {
                PSql.Execute(m_db, m_Trans, "delete from mCore_Product_Attrs where iMasterId=@p0", iMasterId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Stores the product's attribute values (number, name, code).
        /// </summary>
        void SaveAttributes(ProdAttributeDtls[] arrAttributes, int iMasterId, ref string strError)
        {
            try
            {
                foreach (ProdAttributeDtls objAttr in arrAttributes.Where(a => a != null))
                    PSql.Execute(m_db, m_Trans, "insert into mCore_Product_Attrs (iMasterId,iAttrNo,sName,sCode) values (@p0,@p1,@p2,@p3)", iMasterId, objAttr.AttrNo, objAttr.Name ?? "", objAttr.Code ?? "");
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Removes the map of the product's attribute products (mCore_Product_AttrsMap).
        /// </summary>
        void DeleteProdAttributesMap(int iProductGroupId, ref string strError)
        {
            try
            {
                PSql.Execute(m_db, m_Trans, "delete from mCore_Product_AttrsMap where iProductGroupId=@p0", iProductGroupId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Maps each attribute product to the product with its values (m_lstStrAttributes, by
        /// position) as sAttr0 … sAttr5.
        /// </summary>
        void SaveProdAttributesMap(List<int> lstMasterIds, int iProductGroupId, ref string strError)
        {
            try
            {
                for (int i = 0; i < lstMasterIds.Count; i++)
                {
                    string[] arrAttr = (i < m_lstStrAttributes.Count ? m_lstStrAttributes[i] : "").Split('\t');
                    object[] arrParams = new object[] { lstMasterIds[i], iProductGroupId }.Concat(Enumerable.Range(0, 6).Select(a => (object)(a < arrAttr.Length ? arrAttr[a] : ""))).ToArray();
                    PSql.Execute(m_db, m_Trans, "insert into mCore_Product_AttrsMap (iMasterId,iProductGroupId,sAttr0,sAttr1,sAttr2,sAttr3,sAttr4,sAttr5) values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)", arrParams);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A product keeps one replenishment and one classification row; their grid rows left
        /// blank (no warehouse; no unit and no barcode) are dropped.
        /// </summary>
        void CorrectReplenishmentAndClassificationData(int iMasterId)
        {
            try
            {
                PSql.Execute(m_db, m_Trans, @"if not exists (select 1 from muCore_Product_Replenishment where iMasterId=@p0) insert into muCore_Product_Replenishment (iMasterId) values (@p0)
                    if not exists (select 1 from muCore_Product_Classification where iMasterId=@p0) insert into muCore_Product_Classification (iMasterId) values (@p0)
                    delete from muCore_Product_Replenishment_Details where iMasterId=@p0 and isnull(irWarehouse,0)=0
                    delete from muCore_Product_Classification_Details where iMasterId=@p0 and isnull(iUnit,0)=0 and isnull(sBarcode,'')=''", iMasterId);
            }
            catch (Exception ex)
            {
                LogSaveStep("CorrectReplenishmentAndClassificationData", ex);
            }
        }

        /// <summary>
        /// Brings the products' outlet data in line with the saved products (pCore_CorrectProductOutletData).
        /// </summary>
        void CorrectProductOutletData(ref string strError)
        {
            try
            {
                DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_CorrectProductOutletData");
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
            }
            catch (Exception ex)
            {
                LogSaveStep("CorrectProductOutletData", ex);
                strError = ex.Message;
            }
        }

        #endregion

        #region Authorization on edit, alerts, sync

        /// <summary>
        /// When the master type's current authorization (type 1, the latest effective on or
        /// before the date; 0 for any) undoes authorization on edit and the record has no active
        /// authorization row, one is added at the first level with its users, as authorized, so
        /// that UndoAuthorizationOnEditing can take it back.
        /// </summary>
        void CheckAndInsertRecordForUndoAuth(int iMasterTypeId, int ModifiedDate, int iMasterId, int iCompanyId, ref string strError)
        {
            try
            {
                if (m_db == null)
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                PSql.Execute(m_db, m_Trans, @"declare @AuthNodeId int = 0, @AuthId int = 0, @UserSelectionFlag int = 0, @UndoAuth int = 0, @MasterAuthId int = 0, @NewAuthId int = 0
                    select @AuthId = A.iAuthorizationId, @AuthNodeId = B.iAuthorizationDetailId, @UserSelectionFlag = B.iUserSelectionFlag, @UndoAuth = B.iUndoAutherizationonEdit
                    from mCore_Authorization_0 A inner join mCore_AuthorizationDetails_0 B on A.iAuthorizationId = B.iAuthorizationId
                    where isnull(A.bMarkDeleted,0)=0 and A.bActive=1 and A.iAuthorizationType=1 and A.iDocumentId=@p0
                    and A.iEffectiveDate = (select max(iEffectiveDate) from mCore_Authorization_0 where bActive=1 and iAuthorizationType=1 and iDocumentId=@p0
                        and isnull(bMarkDeleted,0)=0 and iEffectiveDate <= case @p1 when 0 then iEffectiveDate else @p1 end)
                    if @AuthId > 0 and @UndoAuth > 0 and @AuthNodeId > 0
                    begin
                        select @MasterAuthId = iAuthId from tCore_MasterAuth where iMasterId=@p2 and iMasterTypeId=@p0 and bInActive=0
                        if @MasterAuthId = 0
                        begin
                            insert into tCore_MasterAuth (iAuthNodeId,iMasterTypeId,iMasterId,iStatus,bInActive) values (@AuthNodeId,@p0,@p2,1,0)
                            set @NewAuthId = SCOPE_IDENTITY()
                            insert into tCore_MasterAuthUsers (iAuthId,bRole,iRoleOrUserId,iStatus,iAuthDate,iAuthTime)
                            select @NewAuthId, case @UserSelectionFlag when 0 then 0 else 1 end, iUserOrRoleOrDesignationId, 1, 0, 0
                            from mCore_AuthorizationUserSelection_0 where iAuthorizationDetailId = @AuthNodeId
                        end
                    end", iMasterTypeId, ModifiedDate, iMasterId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                LogSaveStep("CheckAndInsertRecordForUndoAuth", ex);
            }
        }

        /// <summary>
        /// Takes an edited record's authorization back (pCore_UndoAuthorizationOnEditing), with the save.
        /// </summary>
        void UndoAuthorizationOnEditing(int iMasterTypeId, int iMasterId, int iCompanyId)
        {
            if (m_db == null)
                m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_UndoAuthorizationOnEditing");
            m_db.AddInParameter(dbCommand, "@iMasterId", DbType.Int32, iMasterId);
            m_db.AddInParameter(dbCommand, "@iMasterTypeId", DbType.Int32, iMasterTypeId);
            dbCommand.CommandTimeout = 0;
            m_db.ExecuteNonQuery(dbCommand, m_Trans);
        }

        /// <summary>
        /// Raises an alert for each saved date field that sends one: shown NoOfDays before the date,
        /// to the field's user (or role); an edited record's earlier alerts for the field go first.
        /// The fields are then forgotten.
        /// </summary>
        void CheckNSendDateAlerts(List<MAPIField> lstFields, int iMasterId, int iMasterTypeId, bool bUpdateMode)
        {
            try
            {
                foreach (MAPIField objField in lstFields.Where(f => f.SendDateAlert))
                {
                    int iDate = Convert.ToInt32(ToDbValue(objField.Value) == DBNull.Value ? 0 : ToDbValue(objField.Value));
                    string strMessage = string.Format("{0} : {1}", objField.FieldCaption, iDate);
                    if (bUpdateMode)
                    {
                        PSql.Execute(m_db, m_Trans, @"delete D from mCore_AlertDetails D inner join mCore_Alert A on A.iAlertId=D.iAlertId
                            where A.iModuleId=@p0 and A.iScreenId=@p1 and D.iRecordId=@p2 and A.sMessage like @p3", (int)MenuTypes.Masters, iMasterTypeId, iMasterId, objField.FieldCaption + " : %");
                    }
                    if (iDate <= 0)
                        continue;
                    int iDisplayDate = new FDateTime().LongToInt((long)new FDateTime(iDate).Add(-objField.NoOfDays, AddDateTime.Days));
                    long lNow = new FDateTime().NowLong(m_objCalType);
                    PSql.Execute(m_db, m_Trans, @"insert into mCore_Alert (iModuleId,iScreenId,sMessage,iPurposeId,iYearId,iDisplayDate) values (@p0,@p1,@p2,@p3,@p4,@p5)
                        insert into mCore_AlertDetails (iAlertId,iRecordId,iUserId,iStatus,iDateTime,iSnooze,iUserSelectionFlag) values (SCOPE_IDENTITY(),@p6,@p7,@p8,@p9,@p9,@p10)",
                        (int)MenuTypes.Masters, iMasterTypeId, strMessage, (int)AlertPurpose.Alert, FConvert.GetYearId(m_iCompanyId), iDisplayDate,
                        iMasterId, objField.UserOrRoleId, (int)AlertStatus.New, lNow, (int)objField.UserOrRoleSelectionFlag);
                }
            }
            catch (Exception ex)
            {
                LogSaveStep("CheckNSendDateAlerts", ex);
            }
            lstFields.Clear();
        }

        /// <summary>
        /// Makes sure the table the data sync reads the saved masters from exists (pCore_CreateSyncTable).
        /// </summary>
        void CreateSyncTable()
        {
            try
            {
                DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_CreateSyncTable");
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                LogSaveStep("CreateSyncTable", ex);
            }
        }

        /// <summary>
        /// Reads the data sync's value on the save's transaction (pCore_GetSyncValue), so that what
        /// the save writes is marked for the sync.
        /// </summary>
        void GetSyncValue()
        {
            try
            {
                DbCommand dbCommand = m_db.GetStoredProcCommand("pCore_GetSyncValue");
                dbCommand.CommandTimeout = 0;
                m_db.ExecuteNonQuery(dbCommand, m_Trans);
            }
            catch (Exception ex)
            {
                LogSaveStep("GetSyncValue", ex);
            }
        }

        #endregion

        #region Portal users, in-memory masters

        /// <summary>
        /// Lets the account into the customer portal: its portal row (cCore_CustomerDetails, in the
        /// common database) created or set active with the email.
        /// </summary>
        bool SaveCustomerPortalDetails(int iCompanyId, int iMasterId, string strName, string strCompanyName, byte byAccountType, string strCode, string strEmail, ref string strError)
        {
            return SavePortalUser(iCompanyId, iMasterId, strEmail, false, ref strError);
        }

        /// <summary>
        /// Lets the storer into the storer portal (its portal row marked bStorer).
        /// </summary>
        bool SaveStorerDetails(int iCompanyId, StorerDetail objStorerDetail, ref string strError)
        {
            return SavePortalUser(iCompanyId, objStorerDetail.StorerId, objStorerDetail.Email, true, ref strError);
        }

        private bool SavePortalUser(int iCompanyId, int iAccountId, string strEmail, bool bStorer, ref string strError)
        {
            try
            {
                Microsoft.Practices.EnterpriseLibrary.Data.Database objDb = DatabaseWrapper.GetDatabase(-2);
                PSql.Execute(objDb, null, @"if not exists (select 1 from cCore_CustomerDetails where iCompanyId=@p0 and iAccountId=@p1)
                        insert into cCore_CustomerDetails (iCompanyId,iAccountId,sEmail,iStatus,bStorer) values (@p0,@p1,@p2,1,@p3)
                    else
                        update cCore_CustomerDetails set iStatus=1, sEmail=@p2, bStorer=@p3 where iCompanyId=@p0 and iAccountId=@p1", iCompanyId, iAccountId, strEmail ?? "", bStorer);
                return true;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Hands an authorized saved master to the Pronghorn server's masters cache, when the
        /// company uses it for masters.
        /// </summary>
        public void AddUpdateProductInMemory(int iMasterId, int iMasterTypeId, string strName, string strCode, int iParentId, bool bIsNew, int iCompanyId, double dCreditLimit)
        {
            try
            {
                if (Pronghorn.BL.ProngHorn.USESOCKET(iCompanyId) && Pronghorn.BL.ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
                    Pronghorn.BL.ProngHorn.AddUpdateMaster(iMasterTypeId, iMasterId, strName, strCode, iParentId, bIsNew, dCreditLimit, iCompanyId);
            }
            catch (Exception ex)
            {
                LogSaveStep("AddUpdateProductInMemory", ex);
            }
        }

        #endregion

        private void LogSaveStep(string strStep, Exception ex)
        {
            FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, strStep, "Errro: " + ex.ToString()));
        }
    }
}
