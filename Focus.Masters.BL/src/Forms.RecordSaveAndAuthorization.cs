extern alias MailUtilities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.DatabaseFactory;
using Focus.Masters.DataStructs;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The members of the form entry (Forms: a custom form's records, their list, save,
    /// unique checks, revisions, triggers and authorization) that its pieces (018) call and no
    /// piece holds. A record's main table is s{Module}_{Form} (iFormId an identity), each tab's
    /// header and footer tables hold one row per record, the `_Details` tables its rows
    /// (iFormId, iRowIndex); the authorization levels are in tCore_FormAuth/tCore_FormAuthUsers
    /// (type 6 flows of mCore_Authorization_0, as the pieces read them).
    /// </summary>
    public partial class Forms
    {
        /// <summary>
        /// The columns the main table has besides the form's own fields (FormsCustomization's
        /// form batch creates them); the header row carries them (AddMainTableFields).
        /// </summary>
        private static readonly string[] MainTableColumns = { "iStatus", "iCreatedBy", "iModifiedBy", "iSequenceNo" };

        #region Form definition

        /// <summary>
        /// The form's definition for the entry screen: its customisation (tabs, fields, rules,
        /// external modules) in the language.
        /// </summary>
        private FormDetail GetFormGeneration(int iFormTypeId, int iLanguageId, int iUserId, int iCompanyId)
        {
            string strError = "";
            FormDetail objForm = new FormsCustomization().GetFormCustomizationDtls(iUserId, iFormTypeId, iCompanyId, iLanguageId, m_iAltLanguageId, ref strError, ExModType.Forms);
            if (strError.Length > 0)
                FConvert.LogFile("FormsLogBC.txt", string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetFormGeneration", "Error -" + strError));
            return objForm;
        }

        /// <summary>
        /// The form's record table (s{Module}_{Form}); empty when no form has the id.
        /// </summary>
        private string GetFormName(int iFormTypeId, int iCompanyId, ref string strError)
        {
            try
            {
                if (m_db == null)
                {
                    m_db = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                return Convert.ToString(ParameterizedSql.Scalar(m_db, null, "select 's'+sModule+'_'+sFormName from cCore_FormDef With (ReadUncommitted) where iFormTypeId=@p0", iFormTypeId));
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// The form's tables (each tab's header, rows and footer) with their fields, in table
        /// order; each field carries its table's name and id.
        /// </summary>
        private FormEntryTable[] GetFormTablesandFields(int iFormTypeId)
        {
            List<FormEntryTable> lstTables = new List<FormEntryTable>();
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(m_iCompanyId);
            }
            DataTable dt = ParameterizedSql.Table(m_db, null, @"select T.iTableId, T.sTableName, T.iTableType, isnull(T.bMainTable,0) bMainTable,
FF.iFieldId, FF.sFieldName, isnull(F.iDataTypeId,0) iDataTypeId, F.sCaption, isnull(FF.bMandatory,0) bMandatory, isnull(FF.iBehaviour,0) iBehaviour, isnull(FF.iMaxSize,0) iMaxSize
from cCore_FormTabs TB With (ReadUncommitted)
inner join cCore_FormTables T With (ReadUncommitted) on T.iTabId = TB.iTabId
left join cCore_FormFields FF With (ReadUncommitted) on FF.iTableId = T.iTableId
left join cCore_Fields F With (ReadUncommitted) on F.iFieldId = FF.iFieldId
where TB.iFormId = @p0 order by T.iTableId, FF.iFieldOrder, FF.iFieldId", iFormTypeId);
            foreach (IGrouping<int, DataRow> objGroup in dt.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["iTableId"])))
            {
                DataRow drTable = objGroup.First();
                FormEntryTable objTable = new FormEntryTable
                {
                    TableName = Convert.ToString(drTable["sTableName"]),
                    TableType = (Enums.FormTableType)Convert.ToInt32(drTable["iTableType"]),
                    MainTable = Convert.ToBoolean(drTable["bMainTable"])
                };
                objTable.FormFields = objGroup.Where(r => r["iFieldId"] != DBNull.Value).Select(r => new FormFields
                {
                    FieldId = Convert.ToInt32(r["iFieldId"]),
                    FieldName = Convert.ToString(r["sFieldName"]),
                    FieldCaption = Convert.ToString(r["sCaption"]),
                    DataTypeId = Convert.ToInt32(r["iDataTypeId"]),
                    IsMandatory = Convert.ToBoolean(r["bMandatory"]),
                    Behaviour = Convert.ToInt32(r["iBehaviour"]),
                    MaxSize = Convert.ToInt32(r["iMaxSize"]),
                    TableId = objGroup.Key,
                    TableName = objTable.TableName,
                    FormId = iFormTypeId
                }).ToArray();
                lstTables.Add(objTable);
            }
            return lstTables.ToArray();
        }

        #endregion

        #region Record save

        /// <summary>
        /// The sent fields a table holds (by name, any case), the given names left out; each as
        /// its column name and value.
        /// </summary>
        private static List<KeyValuePair<string, object>> TableValues(IEnumerable<string> lstColumns, List<IdNamePair> lstValues, params string[] arrSkip)
        {
            HashSet<string> setColumns = new HashSet<string>(lstColumns.Where(c => !string.IsNullOrEmpty(c)), StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, object>> lstRow = new List<KeyValuePair<string, object>>();
            if (lstValues == null)
                return lstRow;
            foreach (IdNamePair objField in lstValues)
            {
                if (objField == null || objField.Name == null || !setColumns.Contains(objField.Name) || arrSkip.Contains(objField.Name, StringComparer.OrdinalIgnoreCase))
                    continue;
                if (lstRow.Any(p => string.Equals(p.Key, objField.Name, StringComparison.OrdinalIgnoreCase)))
                    continue;
                lstRow.Add(new KeyValuePair<string, object>(objField.Name, MasterGeneration.ToDbValue(objField.Tag)));
            }
            return lstRow;
        }

        /// <summary>
        /// Inserts a row (the given columns and values) into a table under m_Trans; with
        /// bIdentity the new identity is returned.
        /// </summary>
        private int InsertRow(string strTableName, List<KeyValuePair<string, object>> lstRow, bool bIdentity)
        {
            string strSql = lstRow.Count == 0
                ? string.Format("insert into {0} default values", QuoteTableName(strTableName))
                : string.Format("insert into {0} ({1}) values ({2})", QuoteTableName(strTableName),
                    string.Join(",", lstRow.Select(p => QuoteTableName(p.Key))), string.Join(",", lstRow.Select((p, i) => "@p" + i)));
            if (bIdentity)
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, m_Trans, strSql + " select cast(scope_identity() as int)", lstRow.Select(p => p.Value).ToArray()));
            ParameterizedSql.Execute(m_db, m_Trans, strSql, lstRow.Select(p => p.Value).ToArray());
            return 0;
        }

        /// <summary>
        /// Updates a record's row of a table (the given columns) under m_Trans; the rows changed.
        /// </summary>
        private int UpdateRow(string strTableName, List<KeyValuePair<string, object>> lstRow, int iFormId)
        {
            if (lstRow.Count == 0)
                return ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, m_Trans, string.Format("select count(*) from {0} where iFormId=@p0", QuoteTableName(strTableName)), iFormId));
            List<object> lstParams = lstRow.Select(p => p.Value).ToList();
            lstParams.Add(iFormId);
            return ParameterizedSql.Execute(m_db, m_Trans, string.Format("update {0} set {1} where iFormId=@p{2}", QuoteTableName(strTableName),
                string.Join(",", lstRow.Select((p, i) => QuoteTableName(p.Key) + "=@p" + i)), lstRow.Count), lstParams.ToArray());
        }

        /// <summary>
        /// A new record's main row: the header fields the main table holds, its status, creator,
        /// modifier and sequence, created and modified now, authorization pending (0). The new
        /// iFormId (also the record the authorization then works on).
        /// </summary>
        private int InsertFormMainTableData(FormAPI objFormAPI, ref string strError, string strTableName, FormEntryTable objMainTable)
        {
            try
            {
                long lNow = new FDateTime().NowLong(m_objCalType);
                List<KeyValuePair<string, object>> lstRow = TableValues(objMainTable.FormFields.Select(f => f.FieldName).Concat(MainTableColumns),
                    objFormAPI.HeaderData.MAPIDataRow.Fields, "iFormId", "iCreatedDate", "iModifiedDate", "iAuthStatus");
                lstRow.Add(new KeyValuePair<string, object>("iCreatedDate", lNow));
                lstRow.Add(new KeyValuePair<string, object>("iModifiedDate", lNow));
                lstRow.Add(new KeyValuePair<string, object>("iAuthStatus", 0));
                int iFormId = InsertRow(strTableName, lstRow, true);
                if (iFormId <= 0)
                {
                    strError = "Record not saved";
                    return 0;
                }
                m_iNewlyCreatedFormId = iFormId;
                m_iRecordModifiedDate = new FDateTime().LongToInt(lNow);
                return iFormId;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// An existing record's main row: the header fields the main table holds (not its creator
        /// or sequence), modified now. A record that is not there is an error.
        /// </summary>
        private void UpdateMAPIMainTableData(FormAPI objFormAPI, ref string strError, string strTableName, int iCompanyId, FormEntryTable objMainTable, string strMainTableName)
        {
            try
            {
                long lNow = new FDateTime().NowLong(m_objCalType);
                List<KeyValuePair<string, object>> lstRow = TableValues(objMainTable.FormFields.Select(f => f.FieldName).Concat(MainTableColumns),
                    objFormAPI.HeaderData.MAPIDataRow.Fields, "iFormId", "iCreatedBy", "iSequenceNo", "iCreatedDate", "iModifiedDate", "iAuthStatus");
                lstRow.Add(new KeyValuePair<string, object>("iModifiedDate", lNow));
                if (UpdateRow(strTableName, lstRow, objFormAPI.FormId) <= 0)
                {
                    strError = "No Record Exist with this Form Id i.e" + objFormAPI.FormId;
                    return;
                }
                m_iNewlyCreatedFormId = objFormAPI.FormId;
                m_iRecordModifiedDate = new FDateTime().LongToInt(lNow);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Keeps the record as it stands before an edit as a new revision: each of the form's
        /// tables with a revision table (sr… for s…) gets the record's rows with the next
        /// revision id, and the main row takes that revision id and date.
        /// </summary>
        private void InsertFormRevisionData(int iFormTypeId, int iFormId, int iRevisionDate)
        {
            int iRevisionId = 0;
            foreach (FormEntryTable objTable in GetFormTablesandFields(iFormTypeId))
            {
                string strRevision = "sr" + objTable.TableName.Substring(1);
                DataTable dtColumns = ParameterizedSql.Table(m_db, m_Trans, @"select c.name from sys.columns c where c.object_id = object_id(@p0) and c.name <> 'iRevisionId'
and c.name in (select name from sys.columns where object_id = object_id(@p1))", strRevision, objTable.TableName);
                if (dtColumns.Rows.Count == 0)
                    continue;
                if (iRevisionId == 0)
                    iRevisionId = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, m_Trans, string.Format("select isnull(max(iRevisionId),0)+1 from {0} where iFormId=@p0", QuoteTableName(strRevision)), iFormId));
                string strColumns = string.Join(",", dtColumns.Rows.Cast<DataRow>().Select(r => QuoteTableName(Convert.ToString(r[0]))));
                ParameterizedSql.Execute(m_db, m_Trans, string.Format("insert into {0} ({1}, iRevisionId) select {1}, @p1 from {2} where iFormId=@p0",
                    QuoteTableName(strRevision), strColumns, QuoteTableName(objTable.TableName)), iFormId, iRevisionId);
            }
            if (iRevisionId > 0)
            {
                ParameterizedSql.Execute(m_db, m_Trans, string.Format("update {0} set iRevisionId=@p1, iRevisionDate=@p2, iRevisedOn=@p3, iRevisedBy=@p4 where iFormId=@p0", QuoteTableName(m_StrMainTableName)),
                    iFormId, iRevisionId, iRevisionDate, new FDateTime().NowLong(m_objCalType), m_objFormAPI == null ? 0 : m_objFormAPI.ModifiedUserId);
            }
        }

        /// <summary>
        /// A header or footer table's row of the record: the sent fields it holds, inserted for a
        /// new record (or a record without its row yet), updated on edit. Empty, else the error.
        /// </summary>
        private string InsertFormHeaderTablesData(FormFields[] arrFields, List<IdNamePair> lstValues, int iFormId, bool bIsEditMode, int iFormTypeId, int iCompanyId)
        {
            try
            {
                if (arrFields == null || arrFields.Length == 0)
                    return "";
                string strTableName = arrFields[0].TableName;
                List<KeyValuePair<string, object>> lstRow = TableValues(arrFields.Select(f => f.FieldName), lstValues, "iFormId");
                if (bIsEditMode && UpdateRow(strTableName, lstRow, iFormId) > 0)
                    return "";
                lstRow.Insert(0, new KeyValuePair<string, object>("iFormId", iFormId));
                InsertRow(strTableName, lstRow, false);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Replaces the record's rows in each body table the API sends (by name): the old rows go,
        /// each sent row is inserted with iFormId and its position as iRowIndex.
        /// </summary>
        private void SaveBodyData(FormEntryTable[] arrBodyTables, MAPIBodyData objBodyData, ref string strError, bool bIsEditMode, int iFormId, int iFormTypeId, int iCompanyId)
        {
            try
            {
                if (objBodyData.BodyTables == null)
                    return;
                foreach (MAPIBodyTable objBody in objBodyData.BodyTables)
                {
                    FormEntryTable objTable = arrBodyTables.FirstOrDefault(t => string.Equals(t.TableName, objBody.TableName, StringComparison.OrdinalIgnoreCase));
                    if (objTable == null)
                        continue;
                    ParameterizedSql.Execute(m_db, m_Trans, string.Format("delete from {0} where iFormId=@p0", QuoteTableName(objTable.TableName)), iFormId);
                    for (int iRow = 0; iRow < objBody.GetRowCount(); iRow++)
                    {
                        List<KeyValuePair<string, object>> lstRow = TableValues(objTable.FormFields.Select(f => f.FieldName), objBody.MAPIDataRow[iRow].Fields, "iFormId", "iRowIndex");
                        lstRow.Insert(0, new KeyValuePair<string, object>("iRowIndex", iRow));
                        lstRow.Insert(0, new KeyValuePair<string, object>("iFormId", iFormId));
                        InsertRow(objTable.TableName, lstRow, false);
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        #endregion

        #region Unique constraints

        /// <summary>
        /// The form's unique constraints on its header tables, each field with the value the
        /// record carries in it.
        /// </summary>
        private FormUniqueConstraints[] GetUniqueConstraintsMAPI(FormAPI objFormAPI, ref string strError)
        {
            try
            {
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select UC.iConstraintId, UC.sConstraintName, CF.iFieldId, FF.sFieldName, T.sTableName
from cCore_FormUniqueConstraints UC With (ReadUncommitted)
inner join cCore_FormConstraintsFields CF With (ReadUncommitted) on CF.iConstraintId = UC.iConstraintId
inner join cCore_FormFields FF With (ReadUncommitted) on FF.iFieldId = CF.iFieldId
inner join cCore_FormTables T With (ReadUncommitted) on T.iTableId = FF.iTableId
where UC.iFormTypeId = @p0 and T.iTableType = 0 order by UC.iConstraintId", objFormAPI.FormTypeId);
                return dt.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["iConstraintId"])).Select(g => new FormUniqueConstraints
                {
                    ConstraintId = g.Key,
                    ConstraintName = Convert.ToString(g.First()["sConstraintName"]),
                    ConstraintFields = g.Select(r =>
                    {
                        IdNamePair objValue = objFormAPI.HeaderData == null ? null : objFormAPI.HeaderData.MAPIDataRow.GetField(Convert.ToString(r["sFieldName"]));
                        return new ConstraintFields
                        {
                            FieldId = Convert.ToInt32(r["iFieldId"]),
                            FieldName = Convert.ToString(r["sFieldName"]),
                            TableName = Convert.ToString(r["sTableName"]),
                            Value = objValue == null || objValue.Tag == null ? "" : Convert.ToString(MasterGeneration.ToDbValue(objValue.Tag))
                        };
                    }).ToArray()
                }).ToArray();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return new FormUniqueConstraints[0];
            }
        }

        /// <summary>
        /// Whether another live record (iStatus below 5) of the form holds the same values in a
        /// constraint's fields; a constraint whose values are all blank is not checked. The first
        /// clash gives Exist with the constraint's field names.
        /// </summary>
        private UniqueConstraintsReturnMessege CheckUniqueContraints(FormUniqueConstraints[] arrConstraints, int iFormId, int iFormTypeId, int iCompanyId)
        {
            UniqueConstraintsReturnMessege objReturn = new UniqueConstraintsReturnMessege { ErrorMessege = "", Save = true };
            try
            {
                string strError = "";
                string strMainTable = GetFormName(iFormTypeId, iCompanyId, ref strError);
                if (strError.Length > 0)
                {
                    objReturn.ErrorMessege = strError;
                    return objReturn;
                }
                foreach (FormUniqueConstraints objConstraint in arrConstraints ?? new FormUniqueConstraints[0])
                {
                    if (objConstraint.ConstraintFields == null || objConstraint.ConstraintFields.Length == 0 || objConstraint.ConstraintFields.All(f => string.IsNullOrEmpty(f.Value)))
                        continue;
                    List<string> lstTables = objConstraint.ConstraintFields.Select(f => f.TableName).Where(t => !string.Equals(t, strMainTable, StringComparison.OrdinalIgnoreCase)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                    string strFrom = QuoteTableName(strMainTable) + " M" + string.Concat(lstTables.Select((t, i) => string.Format(" inner join {0} T{1} on T{1}.iFormId = M.iFormId", QuoteTableName(t), i)));
                    List<object> lstParams = new List<object> { iFormId };
                    List<string> lstConditions = new List<string>();
                    foreach (ConstraintFields objField in objConstraint.ConstraintFields)
                    {
                        int iTable = lstTables.FindIndex(t => string.Equals(t, objField.TableName, StringComparison.OrdinalIgnoreCase));
                        lstConditions.Add(string.Format("{0}.{1} = @p{2}", iTable < 0 ? "M" : "T" + iTable, QuoteTableName(objField.FieldName), lstParams.Count));
                        lstParams.Add(objField.Value ?? "");
                    }
                    int iCount = ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, null, string.Format("select count(*) from {0} where M.iFormId <> @p0 and isnull(M.iStatus,0) < 5 and {1}",
                        strFrom, string.Join(" and ", lstConditions)), lstParams.ToArray()));
                    if (iCount > 0)
                    {
                        objReturn.Exist = true;
                        objReturn.Save = false;
                        objReturn.FieldName = string.Join(",", objConstraint.ConstraintFields.Select(f => f.FieldName));
                        return objReturn;
                    }
                }
            }
            catch (Exception ex)
            {
                objReturn.ErrorMessege = ex.Message;
            }
            return objReturn;
        }

        #endregion

        #region Triggers

        /// <summary>
        /// The form's trigger mappings (cCore_FormsExMapping, iFormFieldId 0) onto one target form:
        /// each target field (iMapFieldId) with the source field (iFieldId) it takes or, for a
        /// mapping of another kind than a field (iMappingType not 0), the fixed value (sValue).
        /// </summary>
        private DataTable GetTriggerMappings(int iFormTypeId, int iTargetFormTypeId)
        {
            return ParameterizedSql.Table(m_db, m_Trans, @"select M.iMappingType, M.sValue, SF.sFieldName sSourceField, TF.sFieldName sTargetField, TT.sTableName sTargetTable, TT.iTableType
from cCore_FormsExMapping M
inner join cCore_FormFields TF on TF.iFieldId = M.iMapFieldId
inner join cCore_FormTables TT on TT.iTableId = TF.iTableId
left join cCore_FormFields SF on SF.iFieldId = M.iFieldId
where M.iModuleId = @p0 and M.iFormFieldId = 0 and M.iTypeId = @p1 and TT.iTableType = 0", iFormTypeId, iTargetFormTypeId);
        }

        /// <summary>
        /// The mapped values of the saved record for a target form's header tables, by table.
        /// </summary>
        private Dictionary<string, List<KeyValuePair<string, object>>> MappedValues(FormAPI objFormAPI, DataTable dtMappings)
        {
            Dictionary<string, List<KeyValuePair<string, object>>> dicTables = new Dictionary<string, List<KeyValuePair<string, object>>>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow dr in dtMappings.Rows)
            {
                object objValue;
                if (Convert.ToInt32(dr["iMappingType"]) == 0)
                {
                    IdNamePair objField = objFormAPI.HeaderData.MAPIDataRow.GetField(Convert.ToString(dr["sSourceField"]));
                    if (objField == null)
                        continue;
                    objValue = MasterGeneration.ToDbValue(objField.Tag);
                }
                else
                {
                    objValue = Convert.ToString(dr["sValue"]);
                }
                string strTable = Convert.ToString(dr["sTargetTable"]);
                if (!dicTables.ContainsKey(strTable))
                    dicTables[strTable] = new List<KeyValuePair<string, object>>();
                dicTables[strTable].Add(new KeyValuePair<string, object>(Convert.ToString(dr["sTargetField"]), objValue));
            }
            return dicTables;
        }

        /// <summary>
        /// An edited record's mapped record is brought in line: for a mapped form record, its
        /// mapped fields take the saved record's values. A mapped master or voucher is left as
        /// it stands (no source names their mapping).
        /// </summary>
        private void UpdateFormMapping(FormAPI objFormAPI, FormEntryTable objMainTable, int iCompanyId, int iFormId, int iFormTypeId, int iMappedFormId, int iMappedMasterId, int iMappedVoucherId, ref string strError)
        {
            try
            {
                if (iMappedFormId <= 0)
                    return;
                foreach (int iTargetFormTypeId in ParameterizedSql.Table(m_db, m_Trans, "select distinct iTypeId from cCore_FormsExMapping where iModuleId=@p0 and iFormFieldId=0", iFormTypeId)
                    .Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])))
                {
                    foreach (KeyValuePair<string, List<KeyValuePair<string, object>>> objTable in MappedValues(objFormAPI, GetTriggerMappings(iFormTypeId, iTargetFormTypeId)))
                    {
                        if (ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, m_Trans, string.Format("select count(*) from {0} where iFormId=@p0", QuoteTableName(objTable.Key)), iMappedFormId)) > 0)
                            UpdateRow(objTable.Key, objTable.Value, iMappedFormId);
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A saved record not yet mapped creates the record of each form its triggers target: the
        /// mapped fields in that form's header tables, the new record's main row with the saved
        /// record's creator, the link kept in tCore_FormsMappingDetails. A form without triggers
        /// does nothing.
        /// </summary>
        private void ExFormSaving(FormAPI objFormAPI, FormEntryTable objMainTable, int iCompanyId, int iFormId, int iFormTypeId, ref string strError)
        {
            try
            {
                DataTable dtTargets = ParameterizedSql.Table(m_db, m_Trans, @"select distinct M.iTypeId, 's'+D.sModule+'_'+D.sFormName sMainTable from cCore_FormsExMapping M
inner join cCore_FormDef D on D.iFormTypeId = M.iTypeId where M.iModuleId=@p0 and M.iFormFieldId=0", iFormTypeId);
                foreach (DataRow drTarget in dtTargets.Rows)
                {
                    int iTargetFormTypeId = Convert.ToInt32(drTarget["iTypeId"]);
                    string strTargetMain = Convert.ToString(drTarget["sMainTable"]);
                    Dictionary<string, List<KeyValuePair<string, object>>> dicTables = MappedValues(objFormAPI, GetTriggerMappings(iFormTypeId, iTargetFormTypeId));
                    long lNow = new FDateTime().NowLong(m_objCalType);
                    List<KeyValuePair<string, object>> lstMain = dicTables.ContainsKey(strTargetMain) ? dicTables[strTargetMain] : new List<KeyValuePair<string, object>>();
                    lstMain.Add(new KeyValuePair<string, object>("iStatus", 0));
                    lstMain.Add(new KeyValuePair<string, object>("iAuthStatus", (int)FormStatus.Active));
                    lstMain.Add(new KeyValuePair<string, object>("iCreatedBy", objFormAPI.UserId));
                    lstMain.Add(new KeyValuePair<string, object>("iModifiedBy", objFormAPI.UserId));
                    lstMain.Add(new KeyValuePair<string, object>("iCreatedDate", lNow));
                    lstMain.Add(new KeyValuePair<string, object>("iModifiedDate", lNow));
                    lstMain.Add(new KeyValuePair<string, object>("iSequenceNo", ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, m_Trans,
                        string.Format("select isnull(max(iSequenceNo),0)+1 from {0}", QuoteTableName(strTargetMain))))));
                    int iNewFormId = InsertRow(strTargetMain, lstMain, true);
                    foreach (KeyValuePair<string, List<KeyValuePair<string, object>>> objTable in dicTables.Where(t => !string.Equals(t.Key, strTargetMain, StringComparison.OrdinalIgnoreCase)))
                    {
                        List<KeyValuePair<string, object>> lstRow = new List<KeyValuePair<string, object>>(objTable.Value);
                        lstRow.Insert(0, new KeyValuePair<string, object>("iFormId", iNewFormId));
                        InsertRow(objTable.Key, lstRow, false);
                    }
                    ParameterizedSql.Execute(m_db, m_Trans, "insert into tCore_FormsMappingDetails (iFormId, iFormTypeId, iMappedFormId, iMappedMasterId, iMappedVoucherId) values (@p0, @p1, @p2, 0, 0)",
                        iFormId, iFormTypeId, iNewFormId);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// Runs the form's external modules flagged to run on the server (link type 8, the
        /// form), in calling order, through the masters' module invoker; errors are logged only.
        /// </summary>
        private void ExecuteExternalModuleonSave(int iFormTypeId, int iFormId, ref string strError)
        {
            try
            {
                DataTable dt = ParameterizedSql.Table(m_db, null, @"select sModuleName, sClassName, sFunctionName from cCore_ExternalModule With (ReadUncommitted)
where iLinkType = 8 and iLinkTypeId = @p0 and isnull(iExecuteOnServer,0) = 1 order by iCallingOrder", iFormTypeId);
                if (dt.Rows.Count == 0)
                    return;
                MasterGeneration objMasterGeneration = new MasterGeneration(m_iCompanyId);
                foreach (DataRow dr in dt.Rows)
                {
                    objMasterGeneration.DynamicDllFunctionInvoke(Convert.ToString(dr["sModuleName"]), Convert.ToString(dr["sClassName"]) + "." + Convert.ToString(dr["sFunctionName"]), iFormTypeId, iFormId);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FormsLogBC.txt", "ExecuteExternalModuleonSave: " + ex.Message);
            }
        }

        #endregion

        #region Authorization

        /// <summary>
        /// A new record's entry into its form's authorization flow (type 6): the levels from
        /// iLevel on (CheckNextLevel). The record is the one given, else the one just inserted.
        /// The node id of the level entered.
        /// </summary>
        private int GetFormAuthorization(int iFormTypeIdArg, int iFormId, int iCompanyId, ref DbTransaction Trans, ref int iSerialNo, ref string strError, int iLevel)
        {
            m_iFormTypeId = iFormTypeId = iFormTypeIdArg;
            m_iCompanyId = iCompanyId;
            if (iFormId > 0)
                m_iNewlyCreatedFormId = iFormId;
            m_iLevel = iLevel;
            strFormName = GetFormName(iFormTypeIdArg, iCompanyId, ref strError);
            int iErrorNo = 0;
            return CheckNextLevel(iCompanyId, ref Trans, ref iErrorNo, ref strError);
        }

        /// <summary>
        /// A record's authorization status (iAuthStatus) in its main table; the record is the one
        /// given, else the one just inserted.
        /// </summary>
        private void SetFormAuthStatus(int iFormId, int iAuthStatus, int iCompanyId, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                string strTable = GetFormName(iFormTypeId, iCompanyId, ref strError);
                ParameterizedSql.Execute(m_db, Trans, string.Format("update {0} set iAuthStatus=@p1 where iFormId=@p0", QuoteTableName(strTable)),
                    iFormId > 0 ? iFormId : m_iNewlyCreatedFormId, iAuthStatus);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// The approval status of a CRM form's record (its main table's iApprovalStatus, when the
        /// table has one), in the values the masters' CRM status takes (0 pending 115, 1 approved
        /// 114, 2 rejected 116, 3 stopped 117).
        /// </summary>
        private void UpdateCRMAuthStatus(int iFormTypeIdArg, int iFormId, int iStatus, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                int[] arrStatus = { 115, 114, 116, 117 };
                string strTable = GetFormName(iFormTypeIdArg, m_iCompanyId, ref strError);
                if (ParameterizedSql.ToInt(ParameterizedSql.Scalar(m_db, Trans, "select count(*) from sys.columns where name='iApprovalStatus' and object_id = object_id(@p0)", strTable)) == 0)
                    return;
                ParameterizedSql.Execute(m_db, Trans, string.Format("update {0} set iApprovalStatus=@p1 where iFormId=@p0", QuoteTableName(strTable)),
                    iFormId > 0 ? iFormId : m_iNewlyCreatedFormId, iStatus >= 0 && iStatus < arrStatus.Length ? arrStatus[iStatus] : 0);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A record with no authorization level to pass is finally authorized (iAuthStatus 1).
        /// </summary>
        private void KeepUnpostedFinalStatus(int iFormId, int iStatus, ref DbTransaction Trans, ref string strError)
        {
            try
            {
                ParameterizedSql.Execute(m_db, Trans, string.Format("update {0} set iAuthStatus=1 where iFormId=@p0", QuoteTableName(strFormName)), iFormId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A level the record has already entered (saved again) starts over: the level and its
        /// users back to pending (0).
        /// </summary>
        private void UpdateStatusIfLevelAlreadyExist(string strAuthNodeId, int iFormTypeIdArg, int iFormId, ref string strError)
        {
            try
            {
                int iAuthNodeId = Convert.ToInt32(strAuthNodeId);
                ParameterizedSql.Execute(m_db, null, @"update tCore_FormAuthUsers set iStatus=0, iAuthDate=0, iAuthTime=0 where iAuthId in
(select iAuthId from tCore_FormAuth where iAuthNodeId=@p0 and iFormTypeId=@p1 and iFormId=@p2)
update tCore_FormAuth set iStatus=0 where iAuthNodeId=@p0 and iFormTypeId=@p1 and iFormId=@p2", iAuthNodeId, iFormTypeIdArg, iFormId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
        }

        /// <summary>
        /// A level's stored conditions as the WHERE clause EvaluateCondition appends the record
        /// to (each condition's column is the field name CheckNextLevel resolved).
        /// </summary>
        private string GetFilterString(AdvanceFilterQuery[] arrConditions, ref string strError)
        {
            try
            {
                foreach (AdvanceFilterQuery objCondition in arrConditions.Where(c => c != null && !string.IsNullOrEmpty(c.FieldName)))
                    objCondition.Name = objCondition.FieldName;
                return FConvert.GetFilterString(arrConditions);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// The users a level's selection names, each with its e-mail as Name: the user itself, or
        /// the users of the role in the company's year. A designation names no user here.
        /// </summary>
        private List<IdNamePair> GetUserList(UserType eUserType, int iUserOrRoleId, int iYearId)
        {
            return Authorization.GetSelectionUsers(m_db, (int)eUserType, iUserOrRoleId, iYearId);
        }

        /// <summary>
        /// Saves one alert (the custom forms' menu type 30, the form type as its screen, the record as its
        /// parameter) with one detail per user. A failure is logged and does not stop the
        /// authorization.
        /// </summary>
        private void SendAlerts(string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose)
        {
            Authorization.SaveAlert(strMessage, lstUserIds, iUserSelectionFlag, eAlertPurpose, (int)MenuTypes.External, m_iFormTypeId, m_iNewlyCreatedFormId, m_objCalType, m_iCompanyId, "FormsLogBC.txt"); // custom forms' menu entries are of type 30
        }

        /// <summary>
        /// Mails a message to each user (Name is the address), one mail each, through the
        /// program's mail sender; users without an address are left out, failures logged.
        /// </summary>
        private void SendEmail(SMTPSettings objMailSettings, string strMessage, List<IdNamePair> lstUserList)
        {
            try
            {
                MailUtilities::Focus.Common.DataStructs.Utilities objMail = new MailUtilities::Focus.Common.DataStructs.Utilities();
                foreach (IdNamePair objUser in lstUserList.Where(p => !string.IsNullOrEmpty(p.Name)))
                {
                    FMailMesseges objMessage = new FMailMesseges();
                    objMessage.IsBodyHtml = true;
                    objMessage.Subject = "Authorization";
                    objMessage.TO = new string[] { objUser.Name };
                    objMessage.Messege = strMessage;
                    objMessage.FromEmail = objMailSettings.FromUserName;
                    SentMessege objSent = objMail.SendEmail(objMessage, objMailSettings);
                    if (objSent != null && !string.IsNullOrEmpty(objSent.ErrorMessege))
                        FConvert.LogFile("FormsLogBC.txt", "SendEmail: " + objSent.ErrorMessege);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FormsLogBC.txt", "SendEmail: " + ex.Message);
            }
        }

        /// <summary>
        /// A user's decision (1 approve, 2 reject, 3 stop) on records of a form, each in its own
        /// transaction: the user's (or the user's role's) rows of the record's pending level and
        /// the level take the status; an approval moves the record to the next level (the flow's
        /// next one, else finally authorized), a rejection or stop sets the record's status.
        /// A record the user may not decide on is an error.
        /// </summary>
        private void SetFormAuthorizationStatus(int iFormTypeIdArg, int[] arrFormIds, int iStatus, int iUserId, int iCompanyId, ref int iSerialNo, ref string strError, bool bAuthType, string strReason)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            m_iFormTypeId = iFormTypeId = iFormTypeIdArg;
            m_iCompanyId = iCompanyId;
            strFormName = GetFormName(iFormTypeIdArg, iCompanyId, ref strError);
            int iRoleId = new MasterCommon(iCompanyId).GetRoleId(iUserId);
            FDateTime objNow = new FDateTime(new FDateTime().NowLong(m_objCalType), m_objCalType);
            using (DbConnection objCon = m_db.CreateConnection())
            {
                objCon.Open();
                foreach (int iFormId in arrFormIds)
                {
                    DbTransaction objTrans = objCon.BeginTransaction(IsolationLevel.ReadUncommitted);
                    try
                    {
                        m_iNewlyCreatedFormId = iFormId;
                        DataTable dtLevel = ParameterizedSql.Table(m_db, objTrans, @"select top 1 A.iAuthId, A.iAuthNodeId, isnull(D.iLevel,0) iLevel from tCore_FormAuth A
inner join tCore_FormAuthUsers U on U.iAuthId = A.iAuthId
left join mCore_AuthorizationDetails_0 D on D.iAuthorizationDetailId = A.iAuthNodeId
where A.iFormTypeId=@p0 and A.iFormId=@p1 and A.iStatus in (0,2) and U.iStatus in (0,2) and U.iRoleOrUserId = case when U.bRole = 0 then @p2 else @p3 end
order by A.iAuthId desc", iFormTypeIdArg, iFormId, iUserId, iRoleId);
                        if (dtLevel.Rows.Count == 0)
                        {
                            objTrans.Rollback();
                            strError = "Record " + iFormId + " is not pending for this user's authorization";
                            continue;
                        }
                        int iAuthId = Convert.ToInt32(dtLevel.Rows[0]["iAuthId"]);
                        ParameterizedSql.Execute(m_db, objTrans, @"update tCore_FormAuthUsers set iStatus=@p1, iAuthDate=@p2, iAuthTime=@p3
where iAuthId=@p0 and iRoleOrUserId = case when bRole = 0 then @p4 else @p5 end", iAuthId, iStatus, objNow.LongToInt(objNow.Value), Time.TimeToInt(DateTime.Now), iUserId, iRoleId);
                        ParameterizedSql.Execute(m_db, objTrans, "update tCore_FormAuth set iStatus=@p1 where iAuthId=@p0", iAuthId, iStatus);
                        string strStepError = "";
                        if (iStatus == (int)Enums.FormAuthStatus.Authorised)
                        {
                            m_iLevel = Convert.ToInt32(dtLevel.Rows[0]["iLevel"]) + 1;
                            int iErrorNo = 0;
                            CheckNextLevel(iCompanyId, ref objTrans, ref iErrorNo, ref strStepError);
                        }
                        else
                        {
                            AuthorizeFormStatus(iStatus, iCompanyId, ref objTrans, ref strStepError);
                        }
                        UpdateCRMAuthStatus(iFormTypeIdArg, iFormId, iStatus, ref objTrans, ref strStepError);
                        if (strStepError.Length > 0)
                        {
                            objTrans.Rollback();
                            strError = strStepError;
                            continue;
                        }
                        objTrans.Commit();
                    }
                    catch (Exception ex)
                    {
                        objTrans.Rollback();
                        strError = ex.Message;
                    }
                }
            }
        }

        #endregion
    }
}
